/*
 * Checks the plug-in through a small host. Host builds plain surfaces and finds the bounding box
 * of the non-white pixels. Its Render makes a fresh effect with a red primary colour, lets the
 * test change properties, then calls SetRenderInfo and Render once per rectangle, in order.
 * PluginTests checks the menu entry and support info; the dialog's defaults, ranges, labels, font
 * names, underlay and title; that text is drawn in the primary colour near the chosen centre over
 * the source; and that empty text copies the source exactly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using Xunit;

// Mono's TextRenderer and libgdiplus are not safe to use from several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WaveTextSUIEffect.Tests
{
    // Drives the plug-in as Paint.NET does: properties, render info, then Render over rectangles.
    internal static class Host
    {
        /// <summary>
        /// Opaque colours survive the surface's premultiplied storage unchanged, since (255c + 127)
        /// / 255 = c for any channel c, so the tests can compare pixels with Equals.
        /// </summary>
        public static readonly ColorBgra White = new ColorBgra { B = 255, G = 255, R = 255, A = 255 };
        public static readonly ColorBgra Red = new ColorBgra { R = 255, A = 255 };

        /// <summary>
        /// Rows run top to bottom and each row left to right; Right and Bottom are exclusive, so an
        /// empty rectangle yields no points.
        /// </summary>
        public static IEnumerable<Point> Points(Rectangle rect)
        {
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    yield return new Point(x, y);
                }
            }
        }

        public static Surface Plain(int width, int height, ColorBgra color)
        {
            Surface surface = new Surface(width, height);
            foreach (Point p in Points(surface.Bounds))
            {
                surface[p.X, p.Y] = color;
            }
            return surface;
        }

        /// <summary>
        /// dst is returned as passed, keeping whatever the effect did not write. Each call sees the
        /// whole rois array with a start index and length 1, so it must render only rois[i].
        /// </summary>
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

        // The bounds of the pixels in columns x0 to x1 that are not white.
        public static Rectangle Ink(Surface dst, int x0, int x1)
        {
            // The bounds start inverted, so ink at columns 5 to 7 gives left 5 and right 8, width
            // 3; with no ink at all the result is FromLTRB(int.MaxValue, int.MaxValue, -1, -1),
            // which has negative size. x1 is exclusive.
            int left = int.MaxValue, top = int.MaxValue, right = -1, bottom = -1;
            foreach (Point p in Points(Rectangle.FromLTRB(x0, 0, x1, dst.Bounds.Height)))
            {
                if (!dst[p.X, p.Y].Equals(White))
                {
                    left = Math.Min(left, p.X);
                    top = Math.Min(top, p.Y);
                    right = Math.Max(right, p.X + 1);
                    bottom = Math.Max(bottom, p.Y + 1);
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
            WaveTextSUIEffectPlugin effect = new WaveTextSUIEffectPlugin();
            effect.EnvironmentParameters = new EffectEnvironmentParameters(Host.White, Host.Plain(40, 30, Host.Red));
            PropertyCollection props = effect.CreatePropertyCollection();
            ControlInfo ui = effect.CreateConfigUI(props);
            // The expected default font is the first installed family, so the test follows
            // whatever fonts the machine has.
            FontFamily[] families = new InstalledFontCollection().Families;

            // Entry i is the default of Amount(i + 1). The boxed types matter, since Assert.Equal
            // on objects treats int 12 and double 12.0 as different, so 12 must stay an int and
            // 0.0 a double.
            object[] defaults = { "", families[0], 12, 0, false, Pair.Create(0.0, 0.0), false, 1, 200, 200, 10, 0.0, false, false, false };
            for (int i = 0; i < defaults.Length; i++)
            {
                Assert.Equal(defaults[i], props["Amount" + (i + 1)].Value);
                Dictionary<ControlInfoPropertyNames, object> control = ui.FindControlForPropertyName("Amount" + (i + 1)).ControlValues;
                string label = (string)control[ControlInfoPropertyNames.DisplayName];
                // The label must not be the bare property name; an empty DisplayName falls back to
                // the Description, the same rule the example program uses.
                Assert.NotEqual("Amount" + (i + 1), label == "" ? control[ControlInfoPropertyNames.Description] : label);
            }
            // Name, lowest and highest accepted, then a value below and one above.
            object[][] ranges =
            {
                new object[] { "Amount3", 2, 288, 1, 289 }, new object[] { "Amount4", 0, 288, -1, 289 },
                new object[] { "Amount8", 1, 100, 0, 101 }, new object[] { "Amount9", 0, 1000, -1, 1001 },
                new object[] { "Amount10", 0, 1000, -1, 1001 }, new object[] { "Amount11", -100, 100, -101, 101 },
                new object[] { "Amount12", -90.0, 90.0, -90.01, 90.01 },
                new object[] { "Amount6", Pair.Create(-1.0, -1.0), Pair.Create(1.0, 1.0), Pair.Create(-1.01, 0.0), Pair.Create(0.0, 1.01) }
            };
            // Both bounds must be accepted and the two outside values refused. For Amount6,
            // (-1.01, 0.0) breaks only the first coordinate and (0.0, 1.01) only the second, so
            // each coordinate's limit is tested on its own.
            foreach (object[] range in ranges)
            {
                Property property = props[range[0]];
                property.Value = range[1];
                property.Value = range[2];
                Assert.Throws<ArgumentOutOfRangeException>(() => property.Value = range[3]);
                Assert.Throws<ArgumentOutOfRangeException>(() => property.Value = range[4]);
            }
            // A 513-character text is refused.
            Assert.Throws<ArgumentOutOfRangeException>(() => props["Amount1"].Value = new string('A', 513));

            Assert.Equal(PropertyControlType.TextBox, ui.FindControlForPropertyName("Amount1").ControlType);
            foreach (FontFamily family in families)
            {
                // Every installed family must be listed under its own Name.
                Assert.Equal(family.Name, ui.FindControlForPropertyName("Amount2").ValueDisplayNames[family]);
            }
            // The primary colour here is white and the source red, so the red corner pixel at (39,
            // 29) must come from the source, showing the underlay is the source image at full
            // size.
            Bitmap underlay = (Bitmap)((ImageResource)ui.FindControlForPropertyName("Amount6").ControlValues[ControlInfoPropertyNames.StaticImageUnderlay]).Image;
            Assert.Equal(new Size(40, 30), underlay.Size);
            Assert.Equal(Color.FromArgb(255, 0, 0), underlay.GetPixel(39, 29));
            Assert.Equal("WaveTextSUI v1.2 (Текст волной)", effect.CreateWindowProperties()["WindowTitle"].Value);
        }

        [Fact]
        public void RendersTextInPrimaryColourAroundTheCentreOverTheSource()
        {
            Surface src = Host.Plain(300, 200, Host.White);
            Surface dst = Host.Render(src, new Surface(300, 200), props =>
            {
                // With Amount6 at (0.2, -0.2) on a 300 by 200 image, the expected centre is x =
                // 150 + 0.2 × 150 = 180 and y = 100 − 0.2 × 100 = 80.
                props["Amount1"].Value = "Wave";
                props["Amount3"].Value = 20;
                props["Amount6"].Value = Pair.Create(0.2, -0.2);
                props["Amount10"].Value = 40;
            }, src.Bounds);

            // The centre is (180, 80): four letters 10 px apart, 20 px up and down.
            Rectangle around = Rectangle.FromLTRB(180 - 20, 80 - 20 - 20, 180 + 40 + 20, 80 + 20 + 20);
            // around spans x 160 to 240 and y 40 to 120, and at least one fully red pixel must
            // fall inside it.
            Assert.Contains(Host.Red, Host.Points(around).Select(p => dst[p.X, p.Y]));
            foreach (Point p in Host.Points(src.Bounds))
            {
                ColorBgra c = dst[p.X, p.Y];
                // && binds tighter than ||: a pixel passes if it is still white, or if it lies in
                // around with red at 255 and green equal to blue, the tints that red blended over
                // white gives. The point's text is the failure message.
                Assert.True(c.Equals(Host.White) || around.Contains(p) && c.R == 255 && c.G == c.B, p.ToString());
            }
        }

        [Fact]
        public void EmptyTextLeavesTheSource()
        {
            Surface src = new Surface(50, 40);
            foreach (Point p in Host.Points(src.Bounds))
            {
                // Each pixel gets its own colour (B from x, up to 49; G from y, up to 39), so a
                // copy that shifted or skipped any pixel would fail.
                src[p.X, p.Y] = new ColorBgra { B = (byte)p.X, G = (byte)p.Y, R = 200, A = 255 };
            }
            Surface dst = Host.Render(src, new Surface(50, 40), props => props["Amount1"].Value = "", src.Bounds);
            Assert.All(Host.Points(src.Bounds), p => Assert.Equal(src[p.X, p.Y], dst[p.X, p.Y]));
        }
    }
}
