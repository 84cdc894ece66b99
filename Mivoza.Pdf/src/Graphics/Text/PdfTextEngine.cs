using System;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.NetStandard;
using System.Collections.Generic;

namespace Mivoza.Pdf.Graphics.Text
{
    /// <summary>
    /// Represents a text engine, which allows to measure a text and wrap it into a specified width.
    /// </summary>
    public class PdfTextEngine
    {
        // internal
        internal PdfTextEngine()
        {
            // intentionally left blank
        }

        /// <summary>
        /// Measures a specified string and returns its width and height.
        /// </summary>
        /// <param name="s">Specifies a string to measure.</param>
        /// <param name="font">Specifies a text font.</param>
        /// <returns>Returns the size of provided string.</returns>
        public static PdfSize MeasureString(string s, PdfFont font)
        {
            if (s == null)
                throw new ArgumentNullException("s cannot be null.");

            if (font == null)
                throw new ArgumentNullException("font cannot be null.");

            return new PdfSize() { Width = font.GetTextWidth(s), Height = font.LineHeight };
        }

        /// <summary>
        /// Wraps text into provided width.
        /// </summary>
        /// <param name="s">Text to wrap.</param>
        /// <param name="font">Font to measure the text.</param>
        /// <param name="width">Width into which the text should be wrapped.</param>
        /// <returns>Text that was split into lines.</returns>
        public static PdfTextLineCollection WrapString(string s, PdfFont font, double width)
        {
            return WrapString(s, font, width, false);
        }

        /// <summary>
        /// Wraps text into provided width.
        /// </summary>
        /// <param name="s">Text to wrap.</param>
        /// <param name="font">Font to measure the text.</param>
        /// <param name="width">Width into which the text should be wrapped.</param>
        /// <param name="forceLongWordsWrap">indicates whether long words should be force broken, thus enforcing the wrap width.</param>
        /// <returns>Text that was split into lines.</returns>
        public static PdfTextLineCollection WrapString(string s, PdfFont font, double width, bool forceLongWordsWrap)
        {
            if (s == null)
                throw new ArgumentNullException("s cannot be null.");

            if (font == null)
                throw new ArgumentNullException("font cannot be null.");

            if (width <= 0)
                throw new ArgumentOutOfRangeException("width cannot be less than or equal to 0.");

            var foundLines = new List<PdfTextLine>();

            var slo = new PdfStringLayoutOptions()
            {
                Width = width,
                ForceLongWordsWrap = forceLongWordsWrap
            };

            // Each chunk keeps its trailing spaces and line breaks; they are trimmed below only
            // for the returned line, so measured widths exclude trailing whitespace.
            List<String> chunklets = TextLayoutHelper.SplitIntoLines(s, font, slo);

            for (int i = 0; i < chunklets.Count; i++)
            {
                string trimmedBuilder = chunklets[i].TrimEnd(' ', '\r', '\n', '\t');
                // Every line's rectangle starts at the origin with the font height; callers place
                // the lines themselves.
                PdfTextLine line = new PdfTextLine(trimmedBuilder, new PdfVisualRectangle(0, 0, font.GetTextWidth(trimmedBuilder), font.LineHeight));
                foundLines.Add(line);
            }

            return new PdfTextLineCollection(foundLines);
        }

        /// <summary>
        /// Gets height of the text when wrapped into provided width.
        /// </summary>
        /// <param name="s">Text to wrap.</param>
        /// <param name="font">Font to measure the text.</param>
        /// <param name="width">Width into which the text should be wrapped.</param>
        /// <returns>Height of the text.</returns>
        public static double GetStringHeight(string s, PdfFont font, double width)
        {
            // These overloads pass no LineSpacingAdjustment, so it keeps whatever default
            // PdfStringLayoutOptions gives it.
            return GetStringHeight(s, font, width, false);
        }

        /// <summary>
        /// Gets height of the text when wrapped into provided width.
        /// </summary>
        /// <param name="s">Text to wrap.</param>
        /// <param name="font">Font to measure the text.</param>
        /// <param name="width">Width into which the text should be wrapped.</param>
        /// <param name="forceLongWordsWrap">indicates whether long words should be force broken, thus enforcing the wrap width.</param>
        /// <returns>Height of the text.</returns>
        public static double GetStringHeight(string s, PdfFont font, double width, bool forceLongWordsWrap)
        {
            var slo = new PdfStringLayoutOptions()
            {
                Width = width,
                ForceLongWordsWrap = forceLongWordsWrap
            };

            return GetStringHeight(s, font, slo);
        }

        /// <summary>
        /// Gets height of the text when wrapped into provided width.
        /// </summary>
        /// <param name="s">Text to wrap.</param>
        /// <param name="font">Font to measure the text.</param>
        /// <param name="slo">Text layout options which contains Width and ForceLongWordsWrap values.</param>
        /// <returns>Height of the text.</returns>
        public static double GetStringHeight(string s, PdfFont font, PdfStringLayoutOptions slo)
        {
            if (s == null)
                throw new ArgumentNullException("s cannot be null.");

            if (font == null)
                throw new ArgumentNullException("font cannot be null.");

            if (slo == null)
                throw new ArgumentNullException("slo cannot be null.");
            
            // Width is checked inside WrapString, so a zero or negative width throws here too.
            var textLineCollection = WrapString(s, font, slo.Width, slo.ForceLongWordsWrap);

            // Spacing goes only between lines, so n lines add n - 1 gaps. For 3 lines, height 12
            // and adjustment 2: 3 * 12 + 2 * 2 = 40. An empty result gives 0 lines and a height of
            // minus one adjustment.
            return (textLineCollection.Count * font.LineHeight) + ((textLineCollection.Count - 1) * slo.LineSpacingAdjustment);
        }

        /// <summary>
        /// Gets the text that will fit into provided width and height.
        /// </summary>
        /// <param name="s">Text to wrap.</param>
        /// <param name="font">Font to measure the text.</param>
        /// <param name="width">Width of the box.</param>
        /// <param name="height">Height of the box.</param>
        /// <returns>Text that fits into provided box.</returns>
        public static string GetStringInBox(string s, PdfFont font, double width, double height)
        {
            return GetStringInBox(s, font, width, height, false);
        }

        /// <summary>
        /// Gets the text that will fit into provided width and height.
        /// </summary>
        /// <param name="s">Text to wrap.</param>
        /// <param name="font">Font to measure the text.</param>
        /// <param name="width">Width of the box.</param>
        /// <param name="height">Height of the box.</param>
        /// <param name="forceLongWordsWrap">indicates whether long words should be force broken, thus enforcing the wrap width.</param>
        /// <returns>Text that fits into provided box.</returns>
        public static string GetStringInBox(string s, PdfFont font, double width, double height, bool forceLongWordsWrap)
        {
            var slo = new PdfStringLayoutOptions()
            {
                Width = width,
                Height = height,
                ForceLongWordsWrap = forceLongWordsWrap
            };

            return GetStringInBox(s, font, slo);
        }

        /// <summary>
        /// Gets the text that will fit into provided width and height.
        /// </summary>
        /// <param name="s">Text to wrap.</param>
        /// <param name="font">Font to measure the text.</param>
        /// <param name="slo">Text layout options.</param>
        /// <returns>Text that fits into provided box.</returns>
        public static string GetStringInBox(string s, PdfFont font, PdfStringLayoutOptions slo)
        {
            if (s == null)
                throw new ArgumentNullException("s cannot be null.");

            if (font == null)
                throw new ArgumentNullException("font cannot be null.");

            if (slo == null)
                throw new ArgumentNullException("slo cannot be null.");

            if (slo.Width <= 0)
                throw new ArgumentOutOfRangeException("width cannot be less than or equal to 0.");

            int linesToRender = 0;
            var chunklets = TextLayoutHelper.SplitIntoLines(s, font, slo);

            // If every line fits, all are kept; this test counts one fewer gap than the division
            // below, so it must come first or a box that fits exactly would lose its last line.
            if (((chunklets.Count * font.LineHeight) + ((chunklets.Count - 1) * slo.LineSpacingAdjustment)) <= slo.Height)
            {
                linesToRender = chunklets.Count;
            }
            else
            {
                // Dividing by height plus spacing counts a gap after each line and truncates
                // towards zero. With height 30, font 12 and adjustment 2: 30 / 14 = 2 lines. A box
                // shorter than one line yields an empty string.
                linesToRender = Math.Min((int)(slo.Height / (font.LineHeight + slo.LineSpacingAdjustment)), chunklets.Count);
            }

            var builder = new StringBuilder();

            for (int i = 0; i < linesToRender; i++)
            {
                // Chunks are joined untrimmed, so the kept text keeps its own spaces and line
                // breaks between lines.
                builder.Append(chunklets[i]);
            }

            return builder.ToString();
        }
    }
}
