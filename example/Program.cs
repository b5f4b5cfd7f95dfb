// Does Paint.NET's part for WaveTextSUI, and no more: loads the effect, shows what
// its dialog would, takes the settings given, renders the image in bands of rows.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using WaveTextSUIEffect;

namespace WaveTextSUIHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exit codes: 2 when fewer than the three positional arguments are given, 1 when a
            // setting cannot be applied, 0 once the PNG is saved.
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: WaveTextSUIHost.exe input output #RRGGBB [AmountN=value ...]");
                return 2;
            }
            Surface src;
            using (Bitmap input = new Bitmap(args[0]))
            {
                src = new Surface(input.Width, input.Height);
                // The aliased bitmap shares the pixels of src, so drawing into it fills the
                // surface, and the bitmap read from the file can be disposed without losing the
                // copy.
                Copy(input, src.CreateAliasedBitmap());
            }
            // The hex digits give 0xRRGGBB, and each byte cast keeps the low eight bits of its
            // shift: "#FF8000" gives 0xFF8000, so R = 0xFF, G = 0x80 (from 0xFF80) and B = 0x00,
            // with alpha fixed at 255.
            int rgb = int.Parse(args[2].TrimStart('#'), NumberStyles.HexNumber);
            WaveTextSUIEffectPlugin effect = new WaveTextSUIEffectPlugin();
            effect.EnvironmentParameters = new EffectEnvironmentParameters(new ColorBgra { R = (byte)(rgb >> 16), G = (byte)(rgb >> 8), B = (byte)rgb, A = 255 }, src);
            Console.WriteLine("Effects > {0} > {1}, icon {2}x{3}", effect.SubMenuName, effect.Name, effect.Image.Width, effect.Image.Height);
            // The plug-in class names its support-info type through this attribute, and an
            // instance of that type supplies the fields printed next.
            PluginSupportInfoAttribute attribute = (PluginSupportInfoAttribute)Attribute.GetCustomAttribute(effect.GetType(), typeof(PluginSupportInfoAttribute));
            IPluginSupportInfo info = (IPluginSupportInfo)Activator.CreateInstance(attribute.Type);
            Console.WriteLine("{0} by {1}, {2}, version {3}, {4}", info.DisplayName, info.Author, info.Copyright, info.Version, info.WebsiteUri);

            PropertyCollection props = effect.CreatePropertyCollection();
            ControlInfo ui = effect.CreateConfigUI(props);
            foreach (string arg in args.Skip(3))
            {
                // The name is the text before the first '=' and the value is everything after it,
                // so "Amount1=a=b" sets Amount1 to "a=b"; an argument with no '=' makes Substring
                // throw, which the catch turns into exit code 1.
                string name = arg.Split('=')[0];
                try
                {
                    // An unknown name (KeyNotFoundException from the indexer), text that does not
                    // parse, or a value outside the declared range all land in the catch, so the
                    // first bad setting ends the run before anything is rendered.
                    props[name].Value = Parse(props[name], ui.FindControlForPropertyName(name), arg.Substring(name.Length + 1));
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("{0}: {1}", name, e.Message);
                    return 1;
                }
            }
            Console.WriteLine(effect.CreateWindowProperties()["WindowTitle"].Value);
            foreach (Property property in props)
            {
                PropertyControlInfo control = ui.FindControlForPropertyName(property.Name);
                object label = control.ControlValues[ControlInfoPropertyNames.DisplayName];
                string shown;
                if (!control.ValueDisplayNames.TryGetValue(property.Value, out shown))
                {
                    shown = property.Value.ToString();
                }
                // An empty DisplayName means the control's label is in its Description instead.
                Console.WriteLine("  {0}: {1}", "".Equals(label) ? control.ControlValues[ControlInfoPropertyNames.Description] : label, shown);
            }

            Surface dst = new Surface(src.Bounds.Width, src.Bounds.Height);
            // SetRenderInfo must come before any Render, since it hands the effect the token and
            // both surfaces; dst starts as all-zero pixels, which is transparent black.
            effect.SetRenderInfo(new PropertyBasedEffectConfigToken(props), new RenderArgs(dst), new RenderArgs(src));
            // Rounding up covers a partial last band: a height of 100 gives (100 + 31) / 32 = 4
            // bands, and Intersect cuts the last one from rows 96–128 down to 96–100.
            Rectangle[] bands = new Rectangle[(src.Bounds.Height + 31) / 32];
            for (int i = 0; i < bands.Length; i++)
            {
                bands[i] = Rectangle.Intersect(src.Bounds, new Rectangle(0, 32 * i, src.Bounds.Width, 32));
                // Each band is set just before its call, and the call passes start i and length 1,
                // so the effect only reads entries already filled in.
                effect.Render(bands, i, 1);
            }
            // The surface's memory is premultiplied; a plain bitmap saves plain colours.
            Bitmap output = new Bitmap(src.Bounds.Width, src.Bounds.Height);
            Copy(dst.CreateAliasedBitmap(), output);
            output.Save(args[1], ImageFormat.Png);
            return 0;
        }

        private static void Copy(Image from, Bitmap to)
        {
            using (Graphics g = Graphics.FromImage(to))
            {
                // SourceCopy replaces each destination pixel, alpha included, rather than blending
                // over it; DrawImage scales to the destination's size, which in both uses equals
                // the source's.
                g.CompositingMode = CompositingMode.SourceCopy;
                g.DrawImage(from, new Rectangle(Point.Empty, to.Size));
            }
        }

        // The text as typed, a font by its shown name, the centre as x,y, numbers, true or false.
        private static object Parse(Property property, PropertyControlInfo control, string text)
        {
            if (property is StaticListChoiceProperty)
            {
                // The result is the key whose display name matches the text exactly, such as a
                // font by its family name; with no match the key is null, which the property
                // refuses unless null is one of its choices.
                return control.ValueDisplayNames.FirstOrDefault(pair => pair.Value == text).Key;
            }
            if (property is DoubleVectorProperty)
            {
                // The invariant culture wants a dot for decimals, so "0.2,-0.2" gives Pair(0.2,
                // -0.2); parts after the second are ignored, and a single part makes xy[1] throw.
                double[] xy = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return Pair.Create(xy[0], xy[1]);
            }
            // The type of the current value picks the conversion: "12" becomes an int, "true" a
            // bool and "0.5" a double, while text for a string property passes through unchanged.
            return Convert.ChangeType(text, property.Value.GetType(), CultureInfo.InvariantCulture);
        }
    }
}
