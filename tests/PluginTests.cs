using System;
using System.Drawing;
using System.Drawing.Text;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using WaveTextSUIEffect;
using Xunit;

namespace WaveTextSUIEffect.Tests
{
    // Drives the plug-in as Paint.NET does: properties, render info, then Render over rectangles.
    internal static class Host
    {
        public static readonly ColorBgra White = new ColorBgra { B = 255, G = 255, R = 255, A = 255 };
        public static readonly ColorBgra Red = new ColorBgra { R = 255, A = 255 };

        public static Surface Plain(int width, int height, ColorBgra color)
        {
            Surface surface = new Surface(width, height);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    surface[x, y] = color;
                }
            }
            return surface;
        }

        public static Surface Render(Surface src, Surface dst, Action<PropertyCollection> set, params Rectangle[] rois)
        {
            WaveTextSUIEffectPlugin effect = new WaveTextSUIEffectPlugin();
            effect.EnvironmentParameters = new EffectEnvironmentParameters(Red, src);
            PropertyCollection props = effect.CreatePropertyCollection();
            set(props);
            effect.SetRenderInfo(new PropertyBasedEffectConfigToken(props), new RenderArgs(dst), new RenderArgs(src));
            for (int i = 0; i < rois.Length; i++)
            {
                effect.Render(rois, i, 1);
            }
            return dst;
        }

        public static bool Same(ColorBgra a, ColorBgra b)
        {
            return a.A == b.A && a.R == b.R && a.G == b.G && a.B == b.B;
        }

        // The bounds of the pixels in columns x0 to x1 that differ from white.
        public static Rectangle Ink(Surface dst, int x0, int x1)
        {
            int left = int.MaxValue, top = int.MaxValue, right = -1, bottom = -1;
            for (int y = 0; y < dst.Bounds.Height; y++)
            {
                for (int x = x0; x < x1; x++)
                {
                    if (!Same(dst[x, y], White))
                    {
                        left = Math.Min(left, x);
                        top = Math.Min(top, y);
                        right = Math.Max(right, x + 1);
                        bottom = Math.Max(bottom, y + 1);
                    }
                }
            }
            return Rectangle.FromLTRB(left, top, right, bottom);
        }
    }

    public class PluginTests
    {
        [Fact]
        public void RegistersWithNameSubmenuIconAndSupportInfo()
        {
            WaveTextSUIEffectPlugin effect = new WaveTextSUIEffectPlugin();
            Assert.Equal("WaveTextSUI (Текст волной)", effect.Name);
            Assert.Equal("Text Formations", effect.SubMenuName);
            Assert.Equal(new Size(16, 16), effect.Image.Size);

            PluginSupportInfoAttribute attribute = (PluginSupportInfoAttribute)Attribute.GetCustomAttribute(typeof(WaveTextSUIEffectPlugin), typeof(PluginSupportInfoAttribute));
            IPluginSupportInfo info = (IPluginSupportInfo)Activator.CreateInstance(attribute.Type);
            Assert.Equal("WaveTextSUI", info.DisplayName);
            Assert.Equal("Sample Author", info.Author);
            Assert.Equal("Copyright © Sample Author", info.Copyright);
            Assert.Equal(new Version(1, 2, 0, 0), info.Version);
            Assert.Equal(new Uri("http://plugins.example/"), info.WebsiteUri);
        }

        [Fact]
        public void ConfigDialogShowsDefaultsRangesLabelsFontsUnderlayAndTitle()
        {
            Surface src = Host.Plain(40, 30, Host.Red);
            WaveTextSUIEffectPlugin effect = new WaveTextSUIEffectPlugin();
            effect.EnvironmentParameters = new EffectEnvironmentParameters(Host.White, src);
            PropertyCollection props = effect.CreatePropertyCollection();
            ControlInfo ui = effect.CreateConfigUI(props);

            object[] defaults = { "", null, 12, 0, false, Pair.Create(0.0, 0.0), false, 1, 200, 200, 10, 0.0, false, false, false };
            object[][] ranges =
            {
                new object[] { "Amount3", 2, 288 }, new object[] { "Amount4", 0, 288 }, new object[] { "Amount8", 1, 100 },
                new object[] { "Amount9", 0, 1000 }, new object[] { "Amount10", 0, 1000 }, new object[] { "Amount11", -100, 100 },
                new object[] { "Amount12", -90.0, 90.0 }, new object[] { "Amount6", Pair.Create(-1.0, -1.0), Pair.Create(1.0, 1.0) }
            };
            FontFamily[] families = new InstalledFontCollection().Families;
            for (int i = 0; i < defaults.Length; i++)
            {
                Assert.Equal(defaults[i] ?? families[0], props["Amount" + (i + 1)].Value);
                PropertyControlInfo control = ui.FindControlForPropertyName("Amount" + (i + 1));
                string label = (string)control.ControlValues[ControlInfoPropertyNames.DisplayName];
                if (label == "")
                {
                    label = (string)control.ControlValues[ControlInfoPropertyNames.Description];
                }
                Assert.NotEqual("Amount" + (i + 1), label);
            }
            foreach (object[] range in ranges)
            {
                Property property = props[range[0]];
                property.Value = range[1];
                property.Value = range[2];
                Assert.Throws<ArgumentOutOfRangeException>(() => property.Value = Step(range[1], -1));
                Assert.Throws<ArgumentOutOfRangeException>(() => property.Value = Step(range[2], 1));
            }
            Assert.Throws<ArgumentOutOfRangeException>(() => props["Amount1"].Value = new string('A', 513));

            Assert.Equal("Текст", ui.FindControlForPropertyName("Amount1").ControlValues[ControlInfoPropertyNames.DisplayName]);
            Assert.Equal(PropertyControlType.TextBox, ui.FindControlForPropertyName("Amount1").ControlType);
            Assert.Equal("Затухающая волна", ui.FindControlForPropertyName("Amount13").ControlValues[ControlInfoPropertyNames.Description]);
            PropertyControlInfo fonts = ui.FindControlForPropertyName("Amount2");
            foreach (FontFamily family in families)
            {
                Assert.Equal(family.Name, fonts.ValueDisplayNames[family]);
            }
            Bitmap underlay = (Bitmap)((ImageResource)ui.FindControlForPropertyName("Amount6").ControlValues[ControlInfoPropertyNames.StaticImageUnderlay]).Image;
            Assert.Equal(new Size(40, 30), underlay.Size);
            Assert.Equal(Color.FromArgb(255, 255, 0, 0), underlay.GetPixel(39, 29));
            Assert.Equal("WaveTextSUI v1.2 (Текст волной)", effect.CreateWindowProperties()["WindowTitle"].Value);
        }

        private static object Step(object value, int sign)
        {
            if (value is int)
            {
                return (int)value + sign;
            }
            if (value is double)
            {
                return (double)value + sign * 0.01;
            }
            Pair<double, double> pair = (Pair<double, double>)value;
            return Pair.Create(pair.First, pair.Second + sign * 0.01);
        }

        [Fact]
        public void RendersTextInPrimaryColourAroundTheCentreOverTheSource()
        {
            Surface src = Host.Plain(300, 200, Host.White);
            Surface dst = Host.Render(src, new Surface(300, 200), props =>
            {
                props["Amount1"].Value = "Wave";
                props["Amount3"].Value = 20;
                props["Amount6"].Value = Pair.Create(0.2, -0.2);
                props["Amount10"].Value = 40;
            }, src.Bounds);

            // The centre is (180, 80): four letters 10 px apart, 20 px up and down.
            Rectangle around = Rectangle.FromLTRB(180 - 20, 80 - 20 - 20, 180 + 40 + 20, 80 + 20 + 20);
            bool solid = false;
            for (int y = 0; y < 200; y++)
            {
                for (int x = 0; x < 300; x++)
                {
                    ColorBgra c = dst[x, y];
                    if (!Host.Same(c, Host.White))
                    {
                        Assert.True(around.Contains(x, y), x + "," + y);
                        Assert.True(c.R == 255 && c.G == c.B, x + "," + y);
                        solid |= Host.Same(c, Host.Red);
                    }
                }
            }
            Assert.True(solid);
        }

        [Fact]
        public void EmptyTextLeavesTheSource()
        {
            Surface src = new Surface(50, 40);
            for (int y = 0; y < 40; y++)
            {
                for (int x = 0; x < 50; x++)
                {
                    src[x, y] = new ColorBgra { B = (byte)x, G = (byte)y, R = 200, A = 255 };
                }
            }
            Surface dst = Host.Render(src, new Surface(50, 40), props => props["Amount1"].Value = "", src.Bounds);
            for (int y = 0; y < 40; y++)
            {
                for (int x = 0; x < 50; x++)
                {
                    Assert.True(Host.Same(src[x, y], dst[x, y]), x + "," + y);
                }
            }
        }
    }
}
