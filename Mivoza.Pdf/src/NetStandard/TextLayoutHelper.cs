/*
 * Static helpers for placing text. They turn a string's characters into a small script code and
 * pick a rendering mode number from a pen and brush. They also shift an anchor by alignment and
 * rotate it, break text into lines that fit a width, keep the lines that fit a height while
 * finding the first baseline, and count a character. SplitIntoLines yields the List<string> that
 * FitLinesToHeight takes, and both AlignAnchor overloads end in OffsetAndRotateAnchor. No method
 * uses instance state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
    internal class TextLayoutHelper
    {
        #region StubList

        public TextLayoutHelper()
        {
        }

        #endregion


        #region Static Methods

        /// <summary>
        /// Returns a code from 0 to 4. A character above 0xFF sets 1 only while the code is still
        /// 0, and one in 0x3400–0x9FFF sets 3 while the scan goes on. One in 0x1100–0x11FF,
        /// 0x3130–0x318F or 0xAC00–0xD7A3 sets 2, and one in 0x3040–0x30FF sets 4; either ends the
        /// scan. Empty text gives 0.
        /// </summary>
        internal static int GetScriptKind(string text)
        {
            int script = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if ((ch > 0xFF) && (script == 0))
                {
                    script = 1;
                }
                if (((ch >= 0x1100) && (ch <= 0x11FF)) || ((ch >= 0x3130) && (ch <= 0x318F)) || ((ch >= 0xAC00) && (ch <= 0xD7A3)))
                {
                    script = 2;
                    break;
                }
                if ((ch >= 0x3400) && (ch <= 0x9FFF))
                {
                    script = 3;
                }
                if ((ch >= 0x3040) && (ch <= 0x30FF))
                {
                    script = 4;
                    break;
                }
            }
            return script;
        }


        /// <summary>
        /// A pen and a brush that both have a color give 2, a colored pen alone gives 1, and a
        /// colored brush alone gives 0. Everything else, including null colors, falls through to 3.
        /// </summary>
        internal static int GetTextRenderingMode(PdfPen pen, PdfBrush brush)
        {
            int mode = 3;
            if (((pen != null) && (pen.Color != null)) && ((brush != null) && (brush.Color != null)))
            {
                return 2;
            }
            if ((pen != null) && (pen.Color != null))
            {
                return 1;
            }
            if (brush != null)
            {
                if (brush.Color != null)
                {
                    return 0;
                }
            }
            return mode;
        }


        /// <summary>
        /// Measures the string with font.GetTextWidth and passes that width to the overload below.
        /// </summary>
        internal static void AlignAnchor(string text, PdfFont font, PdfStringHorizontalAlign horizontalAlign, PdfStringVerticalAlign verticalAlign, ref double x, ref double y, double angle)
        {
            AlignAnchor(font.GetTextWidth(text), font, horizontalAlign, verticalAlign, ref x, ref y, angle);
        }


        /// <summary>
        /// Moves the anchor by the alignment offset and then rotates it by the angle. Top alignment
        /// moves down by the font value CapHeight, and Middle moves by half of it.
        /// </summary>
        internal static void AlignAnchor(double width, PdfFont font, PdfStringHorizontalAlign horizontalAlign, PdfStringVerticalAlign verticalAlign, ref double x, ref double y, double angle)
        {
            // An alignment outside the cases checked keeps its offset at 0. A Right-aligned string
            // 100 wide at x = 250 gets dx = 100 and a shifted x of 150 before rotation; Center
            // would give 200.
            double dx = 0.0;
            double dy = 0.0;
            if (verticalAlign == PdfStringVerticalAlign.Top)
            {
                dy = font.CapHeight;
            }
            if (verticalAlign == PdfStringVerticalAlign.Middle)
            {
                dy = font.CapHeight / 2.0;
            }
            if (verticalAlign == PdfStringVerticalAlign.Bottom)
            {
                dy = 0.0;
            }
            if (horizontalAlign == PdfStringHorizontalAlign.Left)
            {
                dx = 0.0;
            }
            if (horizontalAlign == PdfStringHorizontalAlign.Center)
            {
                dx = width / 2.0;
            }
            if (horizontalAlign == PdfStringHorizontalAlign.Right)
            {
                dx = width;
            }
            OffsetAndRotateAnchor(ref x, ref y, dx, dy, angle);
        }


        /// <summary>
        /// Passes both the original point and the point shifted to (x - dx, y + dy) to RotatePoint.
        /// x and y are read as arguments before its outputs overwrite them.
        /// </summary>
        internal static void OffsetAndRotateAnchor(ref double x, ref double y, double dx, double dy, double angle)
        {
            double newX = x - dx;
            double newY = y + dy;
            ContentOperatorWriter.RotatePoint(x, y, newX, newY, angle, out x, out y);
        }


        /// <summary>
        /// Tabs become single spaces. Each pass takes the absolute value of the font's fitted
        /// length for the remaining text, cuts that many characters off as a line and continues on
        /// the rest. It stops when the length is 0 or covers the whole remainder, so a 0 on the
        /// first pass gives an empty list.
        /// </summary>
        internal static List<string> SplitIntoLines(string text, PdfFont font, PdfStringLayoutOptions layout)
        {
            List<string> list = new List<string>();
            StringBuilder sb = new StringBuilder(text);
            sb.Replace("\t", " ");
            string temp = sb.ToString();
            while (true)
            {
                // The extra 0.01 is a tolerance, so text measured at exactly layout.Width still
                // fits.
                int length = font.GetFittedTextLength(temp, layout.Width + 0.01f, layout);
                if (length == 0)
                {
                    break;
                }
                if (length < 0)
                {
                    length = -length;
                }
                string item = temp.Substring(0, length);
                list.Add(item);
                if (length == temp.Length)
                {
                    break;
                }
                temp = temp.Substring(length);
            }
            return list;
        }


        /// <summary>
        /// Keeps lines according to layout.VerticalAlign and reports the first kept line's baseline
        /// through firstBaseline. A Height of 0 or less means no limit, and every line is kept.
        /// firstBaseline stays NaN for any other alignment, and for Middle or Bottom when lines is
        /// empty.
        /// </summary>
        internal static List<string> FitLinesToHeight(List<string> lines, PdfStringAppearanceOptions appearance, PdfStringLayoutOptions layout, out double firstBaseline)
        {
            firstBaseline = double.NaN;
            double lineHeight = appearance.Font.LineHeight;
            bool noHeightLimit = layout.Height <= 0.0;
            List<string> list = new List<string>();
            if (layout.VerticalAlign == PdfStringVerticalAlign.Top)
            {
                firstBaseline = appearance.Font.CapHeight;
                double usedHeight = 0.0;
                // A line is kept while the used height plus its own height stays within Height
                // plus 0.001, and the spacing adjustment applies from the third line. With
                // LineHeight 12, adjustment 2 and Height 40, the used height goes 12, 24, 38; a
                // fourth line would reach 52, so three are kept.
                for (int j = 0; j < lines.Count; j++)
                {
                    if (noHeightLimit)
                    {
                        list.Add(lines[j]);
                    }
                    else
                    {
                        if ((usedHeight + lineHeight - layout.Height) > 0.001)
                        {
                            break;
                        }
                        list.Add(lines[j]);
                        usedHeight += lineHeight;
                        if (j > 0)
                        {
                            lineHeight = appearance.Font.LineHeight + layout.LineSpacingAdjustment;
                        }
                    }
                }
            }
            if (layout.VerticalAlign == PdfStringVerticalAlign.Middle)
            {
                // Block height is the first line's CapHeight plus one spaced line height for
                // each further line. For example, 10 + 2 * (12 + 2) = 38.
                double textHeight = appearance.Font.CapHeight + ((lines.Count - 1) * (lineHeight + layout.LineSpacingAdjustment));
                double offset = (layout.Height - textHeight) / 2.0;
                double step = lineHeight;
                // offset moves down from the centred start, by CapHeight for the first line and by
                // lineHeight after that. With a limit, lines are skipped while offset + lineHeight
                // is at most CapHeight, which a negative start can cause, and the loop stops at
                // the first step past Height. For 3 lines with CapHeight 10, LineHeight 12,
                // adjustment 2 and Height 50, offset starts at 6 and runs 16, 28, 42;
                // firstBaseline is 16 and all three lines are kept.
                for (int k = 0; k < lines.Count; k++)
                {
                    if (k == 0)
                    {
                        step = appearance.Font.CapHeight;
                    }
                    else
                    {
                        step = lineHeight;
                    }
                    if (noHeightLimit)
                    {
                        if (double.IsNaN(firstBaseline))
                        {
                            firstBaseline = offset + appearance.Font.CapHeight;
                        }
                        list.Add(lines[k]);
                    }
                    else
                    {
                        if ((offset + lineHeight) > appearance.Font.CapHeight)
                        {
                            if (double.IsNaN(firstBaseline))
                            {
                                firstBaseline = offset + appearance.Font.CapHeight;
                            }
                            if ((offset + step) > layout.Height)
                            {
                                break;
                            }
                            list.Add(lines[k]);
                        }
                        offset += step;
                        if (k > 0)
                        {
                            lineHeight = appearance.Font.LineHeight + layout.LineSpacingAdjustment;
                        }
                    }
                }
            }
            if (layout.VerticalAlign == PdfStringVerticalAlign.Bottom)
            {
                double height = layout.Height;
                // Walks up from the last line, inserting at the front to keep the order. With a
                // limit, a line is kept while height is above CapHeight. The first subtraction
                // uses Font.LineHeight and later ones use the adjusted value. At the first line
                // that doesn't fit, firstBaseline becomes height + lineHeight. With Height 30,
                // CapHeight 10, LineHeight 12, adjustment 2 and three lines, height goes 30, 18,
                // 4, so the first line is dropped and firstBaseline is 18.
                for (int i = lines.Count - 1; i >= 0; i--)
                {
                    if (noHeightLimit)
                    {
                        if (i == 0)
                        {
                            firstBaseline = height;
                        }
                        list.Insert(0, lines[i]);
                        height -= lineHeight;
                    }
                    else
                    {
                        if ((height - appearance.Font.CapHeight) > 0.0)
                        {
                            list.Insert(0, lines[i]);
                            height -= lineHeight;
                            if (i == 0)
                            {
                                firstBaseline = height + lineHeight;
                            }
                        }
                        else
                        {
                            firstBaseline = height + lineHeight;
                            break;
                        }
                        if (i > 0)
                        {
                            lineHeight = appearance.Font.LineHeight + layout.LineSpacingAdjustment;
                        }
                    }
                }
            }
            return list;
        }


        /// <summary>
        /// A null or empty text gives 0.
        /// </summary>
        internal static int CountCharacter(string text, char character)
        {
            int count = 0;
            if (text != null)
            {
                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i] == character)
                    {
                        count++;
                    }
                }
            }
            return count;
        }
        #endregion
    }
}
