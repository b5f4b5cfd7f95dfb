/*
 * Checks rendering rules through Host. Letters draws a row of "I" letters with the centre at the
 * image's left edge and returns the ink box of each letter's column window. Heights keeps the ink
 * heights for given falloff settings, and Swings how far each letter's middle lies from the centre
 * line. The tests check that banded rendering matches a single pass and leaves pixels outside the
 * rectangles alone, that vertical text runs downward, that falloff shrinks or grows the letters
 * along the line, and that the wave options change the swing from letter to letter.
 */
using System;
using System.Drawing;
using System.Linq;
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
            // 15 bands of 7 rows reach row 105, so Math.Min cuts the last band to rows 98 to 100
            // and the bands cover the image exactly once.
            Rectangle[] bands = Enumerable.Range(0, 15).Select(i => Rectangle.FromLTRB(0, 7 * i, 200, Math.Min(7 * i + 7, 100))).ToArray();
            Surface banded = Host.Render(src, new Surface(200, 100), set, bands);
            // This destination starts red and only the left half is rendered, so the right half
            // must stay red.
            Surface half = Host.Render(src, Host.Plain(200, 100, Host.Red), set, new Rectangle(0, 0, 100, 100));
            foreach (Point p in Host.Points(src.Bounds))
            {
                Assert.Equal(whole[p.X, p.Y], banded[p.X, p.Y]);
                Assert.Equal(p.X < 100 ? whole[p.X, p.Y] : Host.Red, half[p.X, p.Y]);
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
                    // No swing and a 20 px spacing: horizontal ink must be more than twice as wide
                    // as tall and start right of column 100, vertical ink the other way round and
                    // start below row 100.
                    props["Amount10"].Value = 0;
                    props["Amount11"].Value = 20;
                }, src.Bounds);
                ink[vertical] = Host.Ink(dst, 0, 200);
            }
            Assert.True(ink[0].Width > 2 * ink[0].Height && ink[0].Left > 100);
            Assert.True(ink[1].Height > 2 * ink[1].Width && ink[1].Top > 100);
        }

        // Letters "I", spacing px apart from x = 0 on the centre line of a white image: the ink of each.
        private static Rectangle[] Letters(int count, int spacing, int height, Action<PropertyCollection> set)
        {
            // The image is one spacing wider than the letters need: 8 letters at 40 px give 360
            // px.
            Surface src = Host.Plain(spacing * (count + 1), height, Host.White);
            Surface dst = Host.Render(src, new Surface(src.Bounds.Width, height), props =>
            {
                props["Amount1"].Value = new string('I', count);
                props["Amount6"].Value = Pair.Create(-1.0, 0.0);
                props["Amount11"].Value = spacing;
                set(props);
            }, src.Bounds);
            // Letter i is looked for in the columns spacing / 2 either side of spacing × i; for i
            // = 1 and a spacing of 40 that is columns 20 to 60.
            return Enumerable.Range(1, count).Select(i => Host.Ink(dst, spacing * i - spacing / 2, spacing * i + spacing / 2)).ToArray();
        }

        private static int[] Heights(int falloff, bool grow)
        {
            // Size 30 and Amount10 at 0, so only the falloff and Amount5 change the heights.
            return Letters(8, 40, 100, props =>
            {
                props["Amount3"].Value = 30;
                props["Amount4"].Value = falloff;
                props["Amount5"].Value = grow;
                props["Amount10"].Value = 0;
            }).Select(ink => ink.Height).ToArray();
        }

        [Fact]
        public void FalloffShrinksTheLettersAlongTheLineAndAmount5TurnsItRound()
        {
            int[] none = Heights(0, false);
            int[] shrink = Heights(29, false);
            int[] grow = Heights(29, true);
            Assert.Equal(none[0], none[7]);
            Assert.True(shrink[0] > shrink[3] && shrink[3] > shrink[7]);
            Assert.True(grow[0] < grow[3] && grow[3] < grow[7]);
        }

        // Each letter at a crest or a trough of a wave 50 px high: how far it leaves the centre line.
        private static int[] Swings(bool damped, bool symmetric, bool reversed)
        {
            // The middle of each ink box is (Top + Bottom) / 2 and the centre line is 160 / 2 =
            // 80, so a box from 20 to 40 gives |60 − 160| / 2 = 50.
            return Letters(10, 20, 160, props =>
            {
                props["Amount3"].Value = 8;
                props["Amount9"].Value = 40;
                props["Amount10"].Value = 100;
                props["Amount12"].Value = Math.PI / 2;
                props["Amount13"].Value = damped;
                props["Amount14"].Value = symmetric;
                props["Amount15"].Value = reversed;
            }).Select(ink => Math.Abs(ink.Top + ink.Bottom - 160) / 2).ToArray();
        }

        [Fact]
        public void Amount10BoundsTheSwingAndTheWaveKindsShapeIt()
        {
            // Undamped, every letter must swing 45 to 55 px from the line.
            Assert.All(Swings(false, false, false), swing => Assert.InRange(swing, 45, 55));
            int[] damped = Swings(true, false, false);
            // Damped, the swing grows along the line; reversed, it shrinks; symmetric, it peaks at
            // the middle letter; symmetric and reversed, it dips there.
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
