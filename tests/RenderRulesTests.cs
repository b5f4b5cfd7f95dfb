using System;
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.PropertySystem;
using Xunit;

namespace WaveTextSUIEffect.Tests
{
    public class RenderRulesTests
    {
        [Fact]
        public void BandsGiveOnePictureAndPixelsOutsideTheRectanglesKeepTheDestination()
        {
            Surface src = Host.Plain(200, 100, Host.White);
            Action<PropertyCollection> set = props =>
            {
                props["Amount1"].Value = "Wave";
                props["Amount10"].Value = 60;
            };
            Surface whole = Host.Render(src, new Surface(200, 100), set, src.Bounds);
            List<Rectangle> bands = new List<Rectangle>();
            for (int top = 0; top < 100; top += 7)
            {
                bands.Add(Rectangle.FromLTRB(0, top, 200, Math.Min(top + 7, 100)));
            }
            Surface banded = Host.Render(src, new Surface(200, 100), set, bands.ToArray());
            Surface half = Host.Render(src, Host.Plain(200, 100, Host.Red), set, new Rectangle(0, 0, 100, 100));
            for (int y = 0; y < 100; y++)
            {
                for (int x = 0; x < 200; x++)
                {
                    Assert.True(Host.Same(whole[x, y], banded[x, y]), x + "," + y);
                    Assert.True(Host.Same(x < 100 ? whole[x, y] : Host.Red, half[x, y]), x + "," + y);
                }
            }
        }

        [Fact]
        public void VerticalRunsTheTextTopToBottom()
        {
            Rectangle[] ink = new Rectangle[2];
            for (int vertical = 0; vertical < 2; vertical++)
            {
                Surface src = Host.Plain(200, 200, Host.White);
                Surface dst = Host.Render(src, new Surface(200, 200), props =>
                {
                    props["Amount1"].Value = "WWWW";
                    props["Amount7"].Value = vertical == 1;
                    props["Amount10"].Value = 0;
                    props["Amount11"].Value = 20;
                }, src.Bounds);
                ink[vertical] = Host.Ink(dst, 0, 200);
            }
            Assert.True(ink[0].Width > 2 * ink[0].Height && ink[0].Left > 100);
            Assert.True(ink[1].Height > 2 * ink[1].Width && ink[1].Top > 100);
        }

        // Letters "I", 40 px apart along a flat line from x = 0: the height of each.
        private static int[] Heights(int falloff, bool grow)
        {
            Surface src = Host.Plain(360, 100, Host.White);
            Surface dst = Host.Render(src, new Surface(360, 100), props =>
            {
                props["Amount1"].Value = "IIIIIIII";
                props["Amount3"].Value = 30;
                props["Amount4"].Value = falloff;
                props["Amount5"].Value = grow;
                props["Amount6"].Value = Pair.Create(-1.0, 0.0);
                props["Amount10"].Value = 0;
                props["Amount11"].Value = 40;
            }, src.Bounds);
            int[] heights = new int[8];
            for (int i = 0; i < 8; i++)
            {
                heights[i] = Host.Ink(dst, 40 * i + 20, 40 * i + 60).Height;
            }
            return heights;
        }

        [Fact]
        public void FalloffShrinksTheLettersAlongTheLineAndAmount5TurnsItRound()
        {
            int[] none = Heights(0, false);
            int[] shrink = Heights(29, false);
            int[] grow = Heights(29, true);
            Assert.Equal(none[0], none[7]);
            Assert.Equal(none[0], shrink[0]);
            Assert.True(shrink[0] > shrink[3] && shrink[3] > shrink[7]);
            Assert.True(grow[0] < grow[3] && grow[3] < grow[7]);
        }

        // Ten small letters, 20 px apart, each at a crest or a trough: how far each leaves the centre line.
        private static int[] Swings(bool damped, bool symmetric, bool reversed)
        {
            Surface src = Host.Plain(220, 160, Host.White);
            Surface dst = Host.Render(src, new Surface(220, 160), props =>
            {
                props["Amount1"].Value = "IIIIIIIIII";
                props["Amount3"].Value = 8;
                props["Amount6"].Value = Pair.Create(-1.0, 0.0);
                props["Amount9"].Value = 40;
                props["Amount10"].Value = 100;
                props["Amount11"].Value = 20;
                props["Amount12"].Value = Math.PI / 2;
                props["Amount13"].Value = damped;
                props["Amount14"].Value = symmetric;
                props["Amount15"].Value = reversed;
            }, src.Bounds);
            int[] swings = new int[10];
            for (int i = 0; i < 10; i++)
            {
                Rectangle ink = Host.Ink(dst, 20 * i + 10, 20 * i + 30);
                swings[i] = Math.Abs(ink.Top + ink.Bottom - 160) / 2;
            }
            return swings;
        }

        [Fact]
        public void Amount10BoundsTheSwingAndTheWaveKindsShapeIt()
        {
            foreach (int swing in Swings(false, false, false))
            {
                Assert.InRange(swing, 45, 55);
            }
            int[] damped = Swings(true, false, false);
            Assert.True(damped[0] < damped[5] && damped[5] < damped[9]);
            int[] reversed = Swings(true, false, true);
            Assert.True(reversed[0] > reversed[5] && reversed[5] > reversed[9]);
            int[] symmetric = Swings(true, true, false);
            Assert.True(symmetric[5] > symmetric[1] && symmetric[5] > symmetric[9]);
            int[] symmetricReversed = Swings(true, true, true);
            Assert.True(symmetricReversed[5] < symmetricReversed[1] && symmetricReversed[5] < symmetricReversed[9]);
        }
    }
}
