/*
 * A Paint.NET effect that copies the source image and then draws the entered text over it, one
 * character at a time along a sine wave around a chosen centre, in the primary colour.
 * OnCreatePropertyCollection defines fifteen settings and OnCreateConfigUI labels them.
 * OnSetRenderInfo copies the token's values into the Amount fields, and OnRender passes each
 * rectangle of interest to Render, which reads only those fields. Flags for symmetry, reversal and
 * damping choose how each character's wave height and font size vary with its position in the
 * string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;

namespace WaveTextSUIEffect
{
    [PluginSupportInfo( typeof ( PluginSupportInfo ), DisplayName = "WaveTextSUI" )]
    public class WaveTextSUIEffectPlugin : PropertyBasedEffect
    {
        public static string StaticName { get { return "WaveTextSUI (Текст волной)"; } }

        public static Image StaticIcon { get { return new Bitmap(typeof(WaveTextSUIEffectPlugin), "Wave Text.png"); } }

        /// <summary>
        /// Setting values that OnSetRenderInfo overwrites from the config token before any
        /// rendering; Render reads these fields, not the token.
        /// </summary>
        private string Amount1 = "AAAA";
        private FontFamily Amount2 = new FontFamily("Arial");
        private int Amount3 = 12;
        private int Amount4 = 0;
        private Boolean Amount5 = false;
        /// <summary>
        /// Centre in [-1, 1] on each axis; Render maps -1 to the left or top edge and 1 to the
        /// right or bottom edge.
        /// </summary>
        private Pair<double, double> Amount6 = Pair.Create(0.0, 0.0);
        private Boolean Amount7 = false;
        private int Amount8 = 1;
        /// <summary>
        /// Render halves this value to difX; one full sine period spans this many pixels of
        /// accumulated spacing.
        /// </summary>
        private int Amount9 = 200;
        /// <summary>
        /// Render halves this value to difY, the largest vertical displacement a character can get.
        /// </summary>
        private int Amount10 = 200;
        private int Amount11 = 10;
        private double Amount12 = 0.0;
        private Boolean Amount13 = false;
        private Boolean Amount14 = false;
        private Boolean Amount15 = false;

        /// <summary>
        /// Keys that tie each property to its UI control and its token value; the member names
        /// serve as the property names.
        /// </summary>
        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3,
            Amount4,
            Amount5,
            Amount6,
            Amount7,
            Amount8,
            Amount9,
            Amount10,
            Amount11,
            Amount12,
            Amount13,
            Amount14,
            Amount15
        }

        /// <summary>
        /// Registers the effect under the "Text Formations" submenu; EffectFlags.Configurable makes
        /// the host show the dialog built below.
        /// </summary>
        public WaveTextSUIEffectPlugin() : base(StaticName, StaticIcon, "Text Formations", EffectFlags.Configurable) {}

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();
            props.Add(new StringProperty(PropertyNames.Amount1, "", 512));
            // The font choice defaults to index 0, which is the first installed family and not the
            // Arial set in the field initializer.
            FontFamily[] fmls = new InstalledFontCollection().Families;
            props.Add(new StaticListChoiceProperty(PropertyNames.Amount2, fmls, 0, false));
            props.Add(new Int32Property(PropertyNames.Amount3, 12, 2, 288));
            props.Add(new Int32Property(PropertyNames.Amount4, 0, 0, 288));
            props.Add(new BooleanProperty(PropertyNames.Amount5, false));
            props.Add(new DoubleVectorProperty(PropertyNames.Amount6, Pair.Create(0.0, 0.0), Pair.Create(-1.0, -1.0), Pair.Create(1.0, 1.0)));
            props.Add(new BooleanProperty(PropertyNames.Amount7, false));
            props.Add(new Int32Property(PropertyNames.Amount8, 1, 1, 100));
            props.Add(new Int32Property(PropertyNames.Amount9, 200, 0, 1000));
            props.Add(new Int32Property(PropertyNames.Amount10, 200, 0, 1000));
            // Spacing may be negative, in which case characters step to the left of the centre
            // instead of the right.
            props.Add(new Int32Property(PropertyNames.Amount11, 10, -100, 100));
            // Render adds this value straight to the sine argument, so it acts as a phase offset
            // in radians.
            props.Add(new DoubleProperty(PropertyNames.Amount12, 0, -90, 90));
            props.Add(new BooleanProperty(PropertyNames.Amount13, false));
            props.Add(new BooleanProperty(PropertyNames.Amount14, false));
            props.Add(new BooleanProperty(PropertyNames.Amount15, false));

            PropertyCollection collection = new PropertyCollection(props);
            return collection;
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Текст");
            configUI.SetPropertyControlType(PropertyNames.Amount1, PropertyControlType.TextBox);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.Multiline, true);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Шрифт");
            // The drop-down holds FontFamily objects, so each one is given its Name as the text
            // the user sees.
            PropertyControlInfo fontControl = configUI.FindControlForPropertyName(PropertyNames.Amount2);
            FontFamily[] fmls = new InstalledFontCollection().Families;
            foreach (FontFamily fml in fmls)
            {
                fontControl.SetValueDisplayName(fml, fml.Name);
            }
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Размер шрифта");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Коэффициент уменьшения шрифта при удалении от центра");
            // A boolean control with an empty heading shows its Description as the checkbox text;
            // the same pattern is used for the other checkboxes.
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.Description, "Увеличивать шрифт при удалении от центра");
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "Центр");
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.SliderLargeChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.SliderSmallChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.SliderLargeChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.SliderSmallChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.UpDownIncrementY, 0.01);
            // The source image is placed under the centre picker, so the user can set the centre
            // directly on the picture.
            Surface srcSrf = EnvironmentParameters.SourceSurface;
            Bitmap bmp = srcSrf.CreateAliasedBitmap();
            ImageResource ir = ImageResource.FromImage(bmp);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.StaticImageUnderlay, ir);
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.Description, "Расположить волну вертикально");
            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "Повторения");
            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, "Амплитуда волны (по оси X)");
            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.DisplayName, "Период волны (по оси Y)");
            configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.DisplayName, "Интервал между символами");
            configUI.SetPropertyControlValue(PropertyNames.Amount12, ControlInfoPropertyNames.DisplayName, "Угол начала");
            configUI.SetPropertyControlValue(PropertyNames.Amount12, ControlInfoPropertyNames.SliderSmallChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount12, ControlInfoPropertyNames.SliderLargeChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount12, ControlInfoPropertyNames.UpDownIncrement, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Amount13, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount13, ControlInfoPropertyNames.Description, "Затухающая волна");
            configUI.SetPropertyControlValue(PropertyNames.Amount14, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount14, ControlInfoPropertyNames.Description, "Симметричная волна");
            configUI.SetPropertyControlValue(PropertyNames.Amount15, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount15, ControlInfoPropertyNames.Description, "В обратную сторону");
            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            Amount1 = newToken.GetProperty<StringProperty>(PropertyNames.Amount1).Value;
            FontFamily fmly = (FontFamily)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount2).Value;
            // A fresh FontFamily is built from the chosen family's name and stored for Render.
            Amount2 = new FontFamily(fmly.Name);
            string tm1 = " You can not use Font-";
            string tm2 = " . \n It does not support FontStyle-Regular.\n Changes Font-Arial";
            // Render creates new Font(family, size) with the default Regular style, which GDI+
            // rejects for families that lack it, so the user is warned and Arial is used instead.
            if (!Amount2.IsStyleAvailable(FontStyle.Regular))
            {
                MessageBox.Show(tm1 + Amount2.Name + tm2,"Font Error");
                Amount2 = new FontFamily("Arial");
            }
            Amount3 = newToken.GetProperty<Int32Property>(PropertyNames.Amount3).Value;
            Amount4 = newToken.GetProperty<Int32Property>(PropertyNames.Amount4).Value;
            Amount5 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount5).Value;
            Amount6 = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Amount6).Value;
            Amount7 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount7).Value;
            Amount8 = newToken.GetProperty<Int32Property>(PropertyNames.Amount8).Value;
            Amount9 = newToken.GetProperty<Int32Property>(PropertyNames.Amount9).Value;
            Amount10 = newToken.GetProperty<Int32Property>(PropertyNames.Amount10).Value;
            Amount11 = newToken.GetProperty<Int32Property>(PropertyNames.Amount11).Value;
            Amount12 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount12).Value;
            Amount13 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount13).Value;
            Amount14 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount14).Value;
            Amount15 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount15).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Change the effect's window title
            props[ControlInfoPropertyNames.WindowTitle].Value = "WaveTextSUI v1.2 (Текст волной)";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        /// <summary>
        /// The host may split the work; each call renders rois[startIndex] through rois[startIndex
        /// + length - 1] one at a time.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0)
            {
                return;
            }

            for (int i = startIndex; i < startIndex + length; ++i)
            {
                this.Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        /// <summary>
        /// Draws the whole string on every call, relying on the clip set below so that only pixels
        /// inside rect are changed.
        /// </summary>
        void Render(Surface dst, Surface src, Rectangle rect)
        {
            ColorBgra clr1 = EnvironmentParameters.PrimaryColor;
            // The brush keeps the primary colour's alpha, so a translucent primary colour gives
            // translucent text.
            SolidBrush clrBrush = new SolidBrush(Color.FromArgb(clr1.A, clr1.R, clr1.G, clr1.B));
            int Right = dst.Bounds.Right;
            int Bottom = dst.Bounds.Bottom;
            // Maps the centre from [-1, 1] to a fraction of the image size; for example, (0.5, -1)
            // on an 800x600 image gives X = 0.75 and Y = 0, so CenterX = 600 and CenterY = 0.
            double X = (Amount6.First + 1.0) / 2.0;
            double Y = (Amount6.Second + 1.0) / 2.0;
            int CenterX = (int)Math.Round(X * Right);
            int CenterY = (int)Math.Round(Y * Bottom);
            // The Graphics covers the whole destination surface; the clip restricts drawing to
            // this rectangle, and the translation makes every glyph position below relative to the
            // centre.
            RenderArgs dstArgs = new RenderArgs(dst);
            Graphics g = dstArgs.Graphics;
            g.TextRenderingHint = TextRenderingHint.AntiAlias;
            g.SetClip(rect);
            g.TranslateTransform(CenterX, CenterY);
            int lenT = Amount1.Length;
            string[] arr = new string[Amount8*lenT];
            int fontSize = 0;
            int diapazon = 0;
            int difX = Amount9 / 2;
            int difY = Amount10 / 2;
            double stepX = 0;
            int lenWB = 0;
            string strFrm = "";
            // Local copy, so the clamp applied further down does not alter the stored setting.
            int Amo4 = Amount4;
            
            // Copies the source into the destination for this rectangle first, so the text is
            // drawn over the original image.
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
               for (int x = rect.Left; x < rect.Right; x++)
               {
                    dst[x, y] = src[x, y];
               }
            }
            
            // With empty text only the copy above is done.
            if (Amount1 != "")
            {
                // Repeats the text Amount8 times; for example, "ab" with 3 repeats gives "ababab",
                // so lenWB = 6.
                for (int i = 0; i < Amount8; i = i + 1)
                {
                   strFrm = strFrm + Amount1;
                }
                
                lenWB = lenT * Amount8;
                // Splits the repeated text into single-character strings, so each character can
                // get its own size and position.
                for (int i = 0; i < lenWB; i = i + 1)
                {
                   arr[i] = strFrm.Substring(i, 1);
                }
                
                for (int i = 0; i < lenWB; i = i + 1)
                {
                   // Spacing is added before use, so the first character sits Amount11 pixels from
                   // the centre. With Amount9 = 200, difX = 100 and Amount11 = 10, character 0 has
                   // angle 0.1π, and after 20 characters stepX = 200 gives 2π, one full period.
                   stepX = stepX + Amount11;
                   double roundAngle = Math.PI * stepX / difX;
                   // Symmetric and not reversed. When damped, the wave height rises from 0 at the
                   // first character to difY at the middle and falls back toward 0 at the end;
                   // lenWB / 2 uses integer division, so with lenWB = 5 characters 0 and 1 take
                   // the first branch and characters 2 to 4 take the second.
                   if (Amount14 == true && Amount15 == false)
                   {
                      if (i < lenWB / 2)
                      {
                         diapazon = difY * 2 * i / lenWB;
                         if (Amount13 == false) diapazon = difY;
                         // Capping Amo4 at Amount3 - 1 keeps the divisor at 1 or more. A larger
                         // Amount4 shrinks the font faster; for example, Amount3 = 12 and Amount4
                         // = 10 give a divisor of 2, so the size drops 1 point for every 2
                         // characters.
                         if (Amo4 >= Amount3) Amo4 = Amount3 - 1;
                         // When unchecked, the size grows toward Amount3 at the middle; when
                         // checked, it is largest at the first character and falls toward the
                         // middle.
                         if (Amount5 == false)
                            fontSize = Amount3 - (lenWB / 2 - i) / (Amount3 - Amo4);
                         else fontSize = Amount3 - i / (Amount3 - Amo4);
                         // A shrink factor of 0 turns off size variation; the final size is always
                         // kept within 1 to Amount3.
                         if (Amount4 == 0) fontSize = Amount3;
                         if (fontSize <= 0) fontSize = 1;
                         if (fontSize > Amount3) fontSize = Amount3;
                      }
                      
                      if (i >= lenWB / 2)
                      {
                         diapazon = difY * 2 * (lenWB - i) / lenWB;
                         if (Amount13 == false) diapazon = difY;
                         if (Amo4 >= Amount3) Amo4 = Amount3 - 1;
                         if (Amount5 == false)
                            fontSize = Amount3 - (i - lenWB / 2) / (Amount3 - Amo4);
                         else fontSize = Amount3 - (lenWB - i) / (Amount3 - Amo4);
                         if (Amount4 == 0) fontSize = Amount3;
                         if (fontSize <= 0) fontSize = 1;
                         if (fontSize > Amount3) fontSize = Amount3;
                      }

                      if (diapazon < 0) diapazon = 0;
                   }
                   
                   // Symmetric and reversed: the damped wave height is largest at both ends and
                   // near 0 at the middle, while the font sizes follow the same formulas as the
                   // branch above.
                   if (Amount14 == true && Amount15 == true)
                   {
                      if (i < lenWB / 2)
                      {
                         diapazon = difY * 2 * (lenWB / 2 - i) / lenWB;
                         if (Amount13 == false) diapazon = difY;
                         if (Amo4 >= Amount3) Amo4 = Amount3 - 1;
                         if (Amount5 == false)
                            fontSize = Amount3 - (lenWB / 2 - i) / (Amount3 - Amo4);
                         else fontSize = Amount3 - i / (Amount3 - Amo4);
                         if (Amount4 == 0) fontSize = Amount3;
                         if (fontSize <= 0) fontSize = 1;
                         if (fontSize > Amount3) fontSize = Amount3;
                      }
                      
                      if (i >= lenWB / 2)
                      {
                         diapazon = difY * 2 * (i - lenWB / 2) / lenWB;
                         if (Amount13 == false) diapazon = difY;
                         if (Amo4 >= Amount3) Amo4 = Amount3 - 1;
                         if (Amount5 == false)
                            fontSize = Amount3 - (i - lenWB / 2) / (Amount3 - Amo4);
                         else fontSize = Amount3 - (lenWB - i) / (Amount3 - Amo4);
                         if (Amount4 == 0) fontSize = Amount3;
                         if (fontSize <= 0) fontSize = 1;
                         if (fontSize > Amount3) fontSize = Amount3;
                      }
                   }
                   
                   // Neither symmetric nor reversed: the damped wave height grows linearly from 0
                   // toward difY along the string; the font shrinks along the string when Amount5
                   // is unchecked and grows when it is checked.
                   if (Amount14 == false && Amount15 == false)
                   {
                      diapazon = difY * i / lenWB;
                      if (Amount13 == false) diapazon = difY;
                      if (diapazon < 0) diapazon = 0;
                      if (Amo4 >= Amount3) Amo4 = Amount3 - 1;
                      if (Amount5 == false)
                          fontSize = Amount3 - i / (Amount3 - Amo4);
                      else fontSize = Amount3 - (lenWB - i) / (Amount3 - Amo4);
                      if (Amount4 == 0) fontSize = Amount3;
                      if (fontSize <= 0) fontSize = 1;
                      if (fontSize > Amount3) fontSize = Amount3;
                   }
                   
                   // Reversed only: the wave height falls from difY to difY / lenWB, and the size
                   // direction is the opposite of the branch above.
                   if (Amount14 == false && Amount15 == true)
                   {
                      diapazon = difY * (lenWB - i) / lenWB;
                      if (Amount13 == false) diapazon = difY;
                      if (diapazon < 0) diapazon = 0;
                      if (Amo4 >= Amount3) Amo4 = Amount3 - 1;
                      if (Amount5 == false)
                          fontSize = Amount3 - (lenWB - i) / (Amount3 - Amo4);
                      else fontSize = Amount3 - i / (Amount3 - Amo4);
                      if (Amount4 == 0) fontSize = Amount3;
                      if (fontSize <= 0) fontSize = 1;
                      if (fontSize > Amount3) fontSize = Amount3;
                   }
                   // Convert.ToInt32 rounds stepX to the nearest integer. The sine value is
                   // negated in the drawing calls, because screen y grows downward; for example,
                   // with diapazon = 100 and an angle of π/2, the glyph is drawn 100 px above the
                   // centre.
                   int x = Convert.ToInt32(stepX);
                   int y = (int)(diapazon * Math.Sin(roundAngle + Amount12));
                   // The font size is in points, which is the default unit of this Font
                   // constructor.
                   Font drawFont = new Font(Amount2, fontSize);
                   // The measured size centres each glyph on its wave point. In vertical mode the
                   // axes swap, so the string runs downward and the wave displaces the glyphs
                   // horizontally.
                   Size sz = TextRenderer.MeasureText(arr[i], drawFont);
                   if (Amount7 == true) g.DrawString(arr[i], drawFont, clrBrush, -sz.Height / 2 - y, x - sz.Width / 2);
                   else g.DrawString(arr[i], drawFont, clrBrush, x - sz.Width / 2, -sz.Height / 2 - y);
                   // A new Font is made for each character because the size can differ from one
                   // character to the next.
                   drawFont.Dispose();
                }
            }
            // Releases the per-call RenderArgs that supplied g, and the brush.
            dstArgs.Dispose();
            clrBrush.Dispose();
        }
    }
}
