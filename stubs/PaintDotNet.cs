// Stands in for Paint.NET's API (the host program, which no registry serves):
// only the members that WaveTextSUI, its example and its tests call.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace PaintDotNet
{
    public interface IPluginSupportInfo
    {
        string Author { get; }
        string Copyright { get; }
        string DisplayName { get; }
        Version Version { get; }
        Uri WebsiteUri { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PluginSupportInfoAttribute : Attribute
    {
        public PluginSupportInfoAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; }

        public string DisplayName { get; set; }
    }

    public static class Pair
    {
        public static Pair<T, U> Create<T, U>(T first, U second)
        {
            return new Pair<T, U>(first, second);
        }
    }

    public struct Pair<T, U>
    {
        public Pair(T first, U second)
        {
            First = first;
            Second = second;
        }

        public T First { get; }

        public U Second { get; }

        public override string ToString()
        {
            return First + ", " + Second;
        }
    }

    public struct ColorBgra
    {
        public byte B;
        public byte G;
        public byte R;
        public byte A;
    }

    // The pixels are pinned for the process's life and held premultiplied, as
    // libgdiplus draws straight into Format32bppPArgb memory; the indexer
    // gives and takes plain colours. RenderArgs draws on Bitmap, which lives as long
    // as the surface.
    public class Surface
    {
        private readonly int[] pixels;
        private readonly GCHandle handle;

        public Surface(int width, int height)
        {
            pixels = new int[width * height];
            handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            Bounds = new Rectangle(0, 0, width, height);
            Bitmap = CreateAliasedBitmap();
        }

        public Rectangle Bounds { get; }

        internal Bitmap Bitmap { get; }

        public ColorBgra this[int x, int y]
        {
            get
            {
                int p = pixels[y * Bounds.Width + x];
                byte a = (byte)(p >> 24);
                return new ColorBgra { A = a, R = Unmultiply(p >> 16, a), G = Unmultiply(p >> 8, a), B = Unmultiply(p, a) };
            }
            set
            {
                // Channels are stored multiplied by alpha and rounded, so a colour that is not
                // opaque can read back changed: R 200 at A 3 is stored as (600 + 127) / 255 = 2
                // and read as (510 + 1) / 3 = 170. Paint.NET's Surface keeps each BGRA value as
                // given.
                pixels[y * Bounds.Width + x] = value.A << 24 | Multiply(value.R, value.A) << 16 | Multiply(value.G, value.A) << 8 | Multiply(value.B, value.A);
            }
        }

        public Bitmap CreateAliasedBitmap()
        {
            return new Bitmap(Bounds.Width, Bounds.Height, Bounds.Width * 4, PixelFormat.Format32bppPArgb, handle.AddrOfPinnedObject());
        }

        private static byte Unmultiply(int channel, byte alpha)
        {
            return alpha == 0 ? (byte)0 : (byte)(((channel & 0xFF) * 255 + alpha / 2) / alpha);
        }

        private static int Multiply(byte channel, byte alpha)
        {
            return (channel * alpha + 127) / 255;
        }
    }

    public class RenderArgs : IDisposable
    {
        private Graphics graphics;

        public RenderArgs(Surface surface)
        {
            Surface = surface;
        }

        public Surface Surface { get; }

        public Graphics Graphics
        {
            get
            {
                if (graphics == null)
                {
                    graphics = Graphics.FromImage(Surface.Bitmap);
                }
                return graphics;
            }
        }

        public void Dispose()
        {
            graphics?.Dispose();
        }
    }

    public class ImageResource
    {
        private ImageResource(Image image)
        {
            Image = image;
        }

        public Image Image { get; }

        public static ImageResource FromImage(Image image)
        {
            return new ImageResource(image);
        }
    }
}
