/*
 * Rewrites a page or form content stream into a new block stream while removing content that lies
 * under redaction rectangles. As the base parser reports each operator, HandleOperator either
 * copies the operator's original bytes unchanged or writes a replacement. Text-showing operators
 * become TJ arrays in which covered glyphs give way to negative spacing of the same width. A Do on
 * an image or form XObject first redacts that XObject's own stream in place. Images are cleared by
 * bounding box or by scanline spans and recompressed, and forms are reparsed by a nested writer
 * with the same rectangles. Copying moves the reader stream back to the operator's start and must
 * leave it at operatorEndIndex, where parsing resumes.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Redaction;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Relies on operatorStartIndex and operatorEndIndex bracketing the current operator's bytes in
    /// cosReader.Stream. Context must be a RedactionContext whose Rectangles, RedactTypes and
    /// PartialFlags lists are index-aligned.
    /// </summary>
    class RedactionContentWriter : ColorTextContentParser
    {
        /// <summary>
        /// Used without an inherited graphics state; the container is attached through SetContainer
        /// after base construction.
        /// </summary>
        internal RedactionContentWriter(PdfContentStreamContainer pdfContentStreamContainer, byte[] memory)
            : base(memory)
        {
            SetContainer(pdfContentStreamContainer);

            outputStream = new PdfBlockStream();
            copyBuffer = new byte[8 * 2048];
        }

        /// <summary>
        /// Used by RedactForm for nested forms: the caller's graphics state, with the form Matrix
        /// already applied, goes to the base so that geometry inside the form is measured under it.
        /// </summary>
        internal RedactionContentWriter(PdfContentStreamContainer pdfContentStreamContainer, PdfGraphicsState gState, byte[] memory)
            : base(pdfContentStreamContainer, gState, -1, memory)
        {
            this.outputStream = new PdfBlockStream();
            this.copyBuffer = new byte[8 * 2048];
        }

        PdfContentStreamOperatorType lastOperator;

        /// <summary>
        /// Scratch buffer of 16384 bytes (8 * 2048) for copying operator bytes from the reader
        /// stream to the output in chunks.
        /// </summary>
        byte[] copyBuffer;

        /// <summary>
        /// Receives the rewritten content; RedactForm gives each nested writer a fresh stream
        /// through OutputStream before parsing.
        /// </summary>
        PdfBlockStream outputStream;


        internal PdfBlockStream OutputStream
        {
            get { return outputStream; }
            set { outputStream = value; }
        }

        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            // Byte length of the operator with its operands in the source, taken before the base
            // call because the BeginImage branch replaces operatorEndIndex.
            long count = operatorEndIndex - operatorStartIndex;

            // Tj, ' and " go through the base handler, whose text processing calls back into the
            // ProcessTextString override. That override writes either a replacement or the
            // original bytes, so nothing is copied here.
            if (op == PdfContentStreamOperatorType.ShowText || op == PdfContentStreamOperatorType.ShowText3 || op == PdfContentStreamOperatorType.ShowText4)
            {
                base.HandleOperator(op, doubleOperands, objectOperands);
            }
            else if (op == PdfContentStreamOperatorType.ShowText2)
            {
                // TJ is always rebuilt from its operand array and rewritten, whether or not any
                // string in it is redacted.
                RedactTextArray(graphicsState.Peek(), context as TextExtractionContext, objectOperands[0] as PdfCosArray);
            }
            else if (op == PdfContentStreamOperatorType.DisplayXObject)
            {
                // The same context object is viewed as a TextExtractionContext for resources and
                // as a RedactionContext for the rectangles.
                var resourceDictionary = (context as TextExtractionContext).Resources;

                var name = objectOperands[0] as PdfCosName;

                var cosObject = PdfContentStreamContainer.FindResource(resourceDictionary, PdfNames.XObject, name) as PdfCosStream;

                if (cosObject != null)
                {
                    // Subtype values come back with their slash, hence the comparisons with
                    // "/Image" and "/Form".
                    string subType = cosObject.GetString("/Subtype", "");

                    if (subType == "/Image")
                    {
                        // The image stream object itself is edited before the Do is written, so
                        // the operator still names the same resource but draws the cleared pixels.
                        RedactImage(graphicsState.Peek(), context as RedactionContext, cosObject);

                        PdfTokenWriter.WriteText(outputStream, name.Value + " Do\n");
                    }
                    else if (subType == "/Form")
                    {
                        // The form's stream is rewritten the same way before its Do is written.
                        RedactForm(graphicsState.Peek(), context as RedactionContext, cosObject);

                        PdfTokenWriter.WriteText(outputStream, name.Value + " Do\n");
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginImage)
            {
                // The base handler consumes the inline image data, so the reader position
                // afterwards marks the real end of the image. operatorEndIndex is moved there and
                // the whole span is copied verbatim, with no pixel changes.
                base.HandleOperator(op, doubleOperands, objectOperands);
                operatorEndIndex = cosReader.Stream.Position;

                cosReader.Stream.Position = operatorStartIndex;

                count = operatorEndIndex - operatorStartIndex;

                while (count > 0)
                {
                    int bytesRead = (int)Math.Min(count, copyBuffer.Length);

                    bytesRead = cosReader.Stream.Read(copyBuffer, 0, bytesRead);

                    outputStream.Write(copyBuffer, 0, bytesRead);

                    count -= bytesRead;
                }
            }
            else
            {
                base.HandleOperator(op, doubleOperands, objectOperands);

                // Rewind to the operator's first byte and copy count bytes in buffer-sized chunks.
                // The loop ends with the reader at operatorEndIndex, where the parser continues.
                cosReader.Stream.Position = operatorStartIndex;
                while (count > 0)
                {
                    int bytesRead = (int)Math.Min(count, copyBuffer.Length);
                    bytesRead = cosReader.Stream.Read(copyBuffer, 0, bytesRead);
                    outputStream.Write(copyBuffer, 0, bytesRead);
                    count -= bytesRead;
                }
            }

            lastOperator = op;
        }

        /// <summary>
        /// Handles a single-string show operator: writes a redacted TJ array when some glyph falls
        /// in an area, preceded by the line move (and for " the word and character spacing) that
        /// ' and " make, otherwise copies the original operator bytes unchanged.
        /// </summary>
        protected internal override void ProcessTextString(PdfGraphicsState gState, TextExtractionContext service, PdfCosString text, PdfContentStreamOperatorType op, int index)
        {
            // Offset 0, since a single string has no preceding TJ adjustment.
            var result = RedactTextString(gState, service, text, 0);

            if (result != null)
            {
                if (op == PdfContentStreamOperatorType.ShowText4)
                {
                    // " sets word and character spacing and moves to the next line, and a bare TJ
                    // does neither. The spacing values taken from gState are therefore written as
                    // Tw and Tc, followed by T*.
                    PdfTokenWriter.WriteText(outputStream, "\n" + PdfTokenWriter.FormatNumber(gState.WordSpacing) + " Tw " + PdfTokenWriter.FormatNumber(gState.CharacterSpacing) + " Tc T*\n");
                }
                else if (op == PdfContentStreamOperatorType.ShowText3)
                {
                    // ' only moves to the next line, which T* reproduces before the TJ.
                    PdfTokenWriter.WriteText(outputStream, "\nT*\n");
                }

                // The array is serialised straight into outputStream through a temporary
                // SaveContext and then closed with TJ, so a redacted Tj, ' or " always comes out
                // as TJ.
                var writer = new SaveContext(0, outputStream, new PassThroughSecurityHandler(), false);

                result.Save(writer, 0);

                PdfTokenWriter.WriteText(outputStream, "TJ\n");
            }
            else
            {
                // Nothing covered: rewind and copy the original operator bytes, leaving the reader
                // at operatorEndIndex.
                cosReader.Stream.Position = operatorStartIndex;

                long count = operatorEndIndex - operatorStartIndex;

                while (count > 0)
                {
                    int bytesRead = (int)Math.Min(count, copyBuffer.Length);

                    bytesRead = cosReader.Stream.Read(copyBuffer, 0, bytesRead);

                    outputStream.Write(copyBuffer, 0, bytesRead);

                    count -= bytesRead;
                }
            }
        }

        /// <summary>
        /// Rebuilds a TJ array element by element. Strings with covered glyphs are replaced in
        /// place by their split pieces and spacing numbers, flattened rather than nested. Other
        /// strings and all non-strings are kept as they are. The last number seen is passed on for
        /// later strings until another number appears: [(A) -50 (B) (C)] passes 0 for A and -50 for
        /// both B and C.
        /// </summary>
        void RedactTextArray(PdfGraphicsState gState, TextExtractionContext service, PdfCosArray array)
        {
            // The leading newline keeps the rebuilt array from running into the previous token in
            // the output.
            PdfTokenWriter.WriteText(outputStream, "\n");

            PdfCosArray result = new PdfCosArray();

            double lastOffset = 0;

            for (int i = 0; i < array.Length; i++)
            {
                PdfCosString textString = array[i] as PdfCosString;

                if (textString != null)
                {
                    PdfCosArray redacted = RedactTextString(gState, service, textString, lastOffset);

                    if (redacted != null)
                    {
                        for (int g = 0; g < redacted.Length; g++)
                        {
                            result.Add(redacted[g]);
                        }
                    }
                    else result.Add(textString);
                }
                else
                {
                    result.Add(array[i]);

                    PdfCosNumber num = array[i] as PdfCosNumber;

                    if (num != null)
                    {
                        lastOffset = num.Value;
                    }
                }
            }

            var writer = new SaveContext(0, outputStream, new PassThroughSecurityHandler(), false);

            result.Save(writer, 0);

            PdfTokenWriter.WriteText(outputStream, "TJ\n");
        }

        /// <summary>
        /// Returns null when nothing in the string is covered, and also when there is no font
        /// dictionary or the caches hold no decoder or metrics for it. Otherwise it returns TJ
        /// elements in which each covered run is replaced by a negative adjustment of the same
        /// width. The uncovered glyph codes stay as strings around those adjustments.
        /// </summary>
        PdfCosArray RedactTextString(PdfGraphicsState gState, TextExtractionContext service, PdfCosString text, double offset)
        {
            PdfCosArray result = null;

            byte[] rawData = text.BinaryValue;

            RedactionContext solution = service as RedactionContext;

            if (gState.FontDictionary != null)
            {
                if (service.FontDecoderCache.ContainsKey(gState.FontDictionary))
                {
                    List<PdfTextGlyph> glyphs = service.FontDecoderCache[gState.FontDictionary].DecodeGlyphs(rawData);

                    for (int i = 0; i < glyphs.Count; i++)
                    {
                        // Every decoded glyph gets the incoming TJ offset as its first corner X
                        // before layout.
                        glyphs[i].GlyphCorners[0].X = offset;
                    }

                    // CTM times the text matrix; its Y scale turns the font size into the rendered
                    // size, which later converts removed widths back into TJ units.
                    PdfMatrix mat = new PdfMatrix(gState.CTM);

                    mat.Multiply(gState.Tm);

                    PdfPoint scaleFactor = mat.GetScaleFactor();

                    PdfTextFragment textFragment = new PdfTextFragment(contentStreamContainer);

                    textFragment.FontSize = gState.FontSize;

                    textFragment.TransformedFontSize = gState.FontSize * scaleFactor.Y;

                    textFragment.Glyphs = new PdfTextGlyphCollection(glyphs);

                    if (service.FontMetricsCache.ContainsKey(gState.FontDictionary))
                    {
                        PdfFontMetrics fontMetricsManager = service.FontMetricsCache[gState.FontDictionary];

                        // After LayoutGlyphs, the glyph corners and widths are read for the hit
                        // tests and the spacing below.
                        LayoutGlyphs(textFragment, gState, fontMetricsManager, null);

                        // Walked backwards so that removing a space glyph (Offset 0, text " ")
                        // does not shift the indices still to be visited. This trims the
                        // fragment's collection, while the loops below index the glyphs list.
                        for (int i = textFragment.Glyphs.Count - 1; i >= 0; i--)
                        {
                            if (textFragment.Glyphs[i].Offset == 0)
                            {
                                if (textFragment.Glyphs[i].Text == " "/* is a space char*/)
                                {
                                    textFragment.Glyphs.RemoveGlyph(i);
                                }
                            }
                        }

                        // Flat list of (start, length) pairs of consecutive covered glyph indices.
                        // For covered glyphs 2, 3 and 5: glyph 2 adds (2,1); glyph 3 equals 2+1,
                        // so the length becomes 2; glyph 5 is not 2+2 and opens (5,1), giving [2,
                        // 2, 5, 1].
                        List<int> ranges = new List<int>();

                        for (int i = 0; i < glyphs.Count; i++)
                        {
                            for (int j = 0; j < solution.Rectangles.Count; j++)
                            {
                                // Only rectangles flagged for text count. A partial rectangle
                                // covers any glyph it merely intersects; otherwise the glyph's
                                // corners must be fully contained.
                                if ((solution.RedactTypes[j] & PdfContentRedactType.Text) != 0)
                                {
                                    bool clean = false;

                                    if (solution.PartialFlags[j])
                                    {
                                        if (ContentOperatorWriter.Intersects(solution.Rectangles[j], glyphs[i].GlyphCorners))
                                        {
                                            clean = true;
                                        }
                                    }
                                    else
                                    {
                                        if (ContentOperatorWriter.Contains(solution.Rectangles[j], glyphs[i].GlyphCorners))
                                        {
                                            clean = true;
                                        }
                                    }

                                    if (clean)
                                    {
                                        // One matching rectangle is enough, and the break skips
                                        // the remaining rectangles for this glyph.
                                        if (ranges.Count == 0)
                                        {
                                            ranges.Add(i);

                                            ranges.Add(1);

                                            break;
                                        }
                                        else
                                        {
                                            int count = ranges.Count;

                                            if (ranges[count - 2] + ranges[count - 1] == i)
                                            {
                                                ranges[count - 1] += 1;
                                            }
                                            else
                                            {
                                                ranges.Add(i);

                                                ranges.Add(1);
                                            }
                                        }

                                        break;
                                    }
                                }
                            }
                        }

                        if (ranges.Count > 0)
                        {
                            result = new PdfCosArray();

                            PdfCosString lastText = null;

                            List<byte> bytes = new List<byte>();

                            double width = 0;

                            int nextIndex = 0;

                            // For each run, emit the uncovered glyphs between the previous run and
                            // this one as a string, then a spacing number for the run itself.
                            for (int i = 0; i < ranges.Count; i += 2)
                            {
                                int start = ranges[i];

                                int length = ranges[i + 1];

                                bytes.Clear();

                                for (int j = nextIndex; j < start; j++)
                                {
                                    // Rebuilds a glyph's code bytes from its Offset, most
                                    // significant byte first, over Length bytes; Length 2 with
                                    // Offset 0x0102 gives 0x01 then 0x02.
                                    int shift = (glyphs[j].Length - 1) * 8;

                                    for (int k = 0; k < glyphs[j].Length; k++)
                                    {
                                        bytes.Add((byte)((glyphs[j].Offset >> shift) & 0xFF));

                                        shift -= 8;
                                    }
                                }

                                if (bytes.Count > 0)
                                {
                                    lastText = new PdfCosString();

                                    lastText.BinaryValue = bytes.ToArray();

                                    result.Add(lastText);
                                }

                                width = 0;

                                for (int j = start; j < start + length; j++)
                                {
                                    width += glyphs[j].Width;
                                }

                                if (width > 0)
                                {
                                    // A TJ number is subtracted from the position in thousandths,
                                    // so this negative value moves the following text forward by
                                    // the removed width. For example, width 12 at a transformed
                                    // size of 24 gives -500. A run of zero width adds no number.
                                    PdfCosNumber spacing = new PdfCosNumber(-width * 1000 / textFragment.TransformedFontSize);

                                    result.Add(spacing);
                                }

                                // The next uncovered glyph starts right after this run.
                                nextIndex = start + length;
                            }

                            width = 0;

                            bytes.Clear();

                            // Glyphs after the last run become the closing string, if any remain.
                            for (int j = nextIndex; j < glyphs.Count; j++)
                            {
                                int shift = (glyphs[j].Length - 1) * 8;

                                for (int k = 0; k < glyphs[j].Length; k++)
                                {
                                    bytes.Add((byte)((glyphs[j].Offset >> shift) & 0xFF));

                                    shift -= 8;
                                }
                            }

                            if (bytes.Count > 0)
                            {
                                lastText = new PdfCosString();

                                lastText.BinaryValue = bytes.ToArray();

                                result.Add(lastText);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Clears the pixels of an image XObject that lie under image-type rectangles and
        /// recompresses its stream in place. The image is decoded only once a rectangle actually
        /// overlaps it, and then only once, so untouched images keep their original data and
        /// filters.
        /// </summary>
        void RedactImage(PdfGraphicsState gState, RedactionContext service, PdfCosStream stream)
        {
            // An image fills the unit square of its own space, so mapping these corners by the CTM
            // gives its outline on the page.
            PdfPoint[] corners = new PdfPoint[]{   new PdfPoint(0, 0),
                                                            new PdfPoint(1, 0),
                                                            new PdfPoint(1, 1),
                                                            new PdfPoint(0, 1)};

            gState.CTM.TransformPoints(corners);

            PdfVisualImage imageData = null;

            for (int i = 0; i < service.Rectangles.Count; i++)
            {
                if ((service.RedactTypes[i] & PdfContentRedactType.Image) != 0)
                {
                    // Clip the image outline by the rectangle, then map the overlap back into
                    // unit-square coordinates.
                    PdfPoint[] found = service.Rectangles[i].ClipPolygon(corners);

                    if (found != null && found.Length > 0)
                    {
                        gState.CTM.InverseTransformPoints(found);

                        if (imageData == null)
                        {
                            imageData = PdfImageDecoder.DecodeImage(stream);
                        }

                        // The bounding box starts inverted (each min at the far edge, each max at
                        // 0), so the first point sets both ends.
                        int y_min = imageData.Height - 1;

                        int y_max = 0;

                        int x_min = imageData.Width - 1;

                        int x_max = 0;

                        for (int k = 0; k < found.Length; k++)
                        {
                            // Converts unit coordinates to pixel indices, rounded and clamped,
                            // with Y flipped so that unit y 1 becomes row 0. Width 101 and x 0.5
                            // give (int)(50 + 0.5) = 50; height 201 and y 0.25 give (int)(0.75 *
                            // 200 + 0.5) = 150.
                            found[k].X = (int)(found[k].X * (imageData.Width - 1) + 0.5);

                            found[k].X = found[k].X < 0 ? 0 : found[k].X > imageData.Width - 1 ? imageData.Width - 1 : found[k].X;

                            found[k].Y = (int)((1 - found[k].Y) * (imageData.Height - 1) + 0.5);

                            found[k].Y = found[k].Y < 0 ? 0 : found[k].Y > imageData.Height - 1 ? imageData.Height - 1 : found[k].Y;

                            if (found[k].X < x_min)
                            {
                                x_min = (int)found[k].X;
                            }

                            if (found[k].X > x_max)
                            {
                                x_max = (int)found[k].X;
                            }

                            if (found[k].Y < y_min)
                            {
                                y_min = (int)found[k].Y;
                            }

                            if (found[k].Y > y_max)
                            {
                                y_max = (int)found[k].Y;
                            }
                        }

                        // Four points whose two diagonals have equal horizontal and equal vertical
                        // extents are treated as a rectangle, and their bounding box is cleared. A
                        // box spanning every pixel clears the whole image.
                        if (found.Length == 4 &&
                                Math.Abs(found[0].X - found[2].X) == Math.Abs(found[1].X - found[3].X) &&
                                Math.Abs(found[0].Y - found[2].Y) == Math.Abs(found[1].Y - found[3].Y))
                        {
                            if (x_min == 0 && x_max == imageData.Width - 1 && y_min == 0 && y_max == imageData.Height - 1)
                            {
                                imageData.ClearAll();
                            }
                            else
                            {
                                imageData.ClearRectangle(x_min, y_min, x_max, y_max);
                            }
                        }
                        else
                        {
                            // Otherwise fill scanline by scanline, with one entry per row from
                            // y_min to y_max. Each edge, including the closing edge from the last
                            // point to the first, records its x on the rows it spans. ClearRow
                            // then clears from the first recorded x to the later one. A row
                            // reached by only one edge keeps -1 as its second value, and rows
                            // reached by none stay null and are skipped.
                            int[][] rows = new int[y_max - y_min + 1][];

                            for (int k = 0; k < found.Length - 1; k++)
                            {
                                TraceEdge((int)found[k].X, (int)found[k].Y, (int)found[k + 1].X, (int)found[k + 1].Y, rows, y_min);
                            }

                            TraceEdge((int)found[found.Length - 1].X, (int)found[found.Length - 1].Y, (int)found[0].X, (int)found[0].Y, rows, y_min);

                            for (int k = 0; k < rows.Length; k++)
                            {
                                if (rows[k] != null)
                                {
                                    imageData.ClearRow(rows[k][0], rows[k][1], k + y_min);
                                }
                            }
                        }
                    }
                }
            }


            if (imageData != null)
            {
                // Bilevel data (an image mask, or one component of one bit) whose filter names
                // CCITT is re-encoded with CCITT; everything else goes to Flate.
                if (imageData.IsImageMask || (imageData.BitsPerComponent * imageData.ColorSpace.ColorComponentCount == 1))
                {
                    string s = stream.GetString("/Filter", "");

                    if (s.IndexOf("CCITT") != -1 || s.IndexOf("CCF") != -1)
                    {
                        CcittEncoder encoder = new CcittEncoder(imageData.Width, imageData.Height, imageData.ImageStream, true);

                        stream.InternalStream = encoder.Encode();

                        stream[PdfNames.Filter] = PdfNames.CCITTFaxDecode;

                        PdfCosDictionary decodeParms = stream[PdfNames.DecodeParms] as PdfCosDictionary;

                        if (decodeParms == null)
                        {
                            decodeParms = new PdfCosDictionary();

                            stream[PdfNames.DecodeParms] = decodeParms;
                        }

                        // The parameters are adjusted for the new data: BlackIs1 is set true and
                        // Predictor is cleared.
                        decodeParms[PdfNames.BlackIs1] = PdfCosBoolean.True;

                        decodeParms[PdfNames.Predictor] = null;

                        return;
                    }

                    // Image masks headed for Flate have every byte of their first strip inverted
                    // before compression.
                    if (imageData.IsImageMask == true)
                    {
                        byte[] bits = (imageData.ImageStream as PdfImageStream).Strips[0];

                        for (int i = 0; i < bits.Length; i++)
                        {
                            bits[i] = (byte)~bits[i];
                        }
                    }
                }

                // Recompressed with Flate; DecodeParms is cleared because the old parameters
                // described the previous filter.
                stream.InternalStream = Filter.Compress(imageData.ImageStream);

                stream[PdfNames.Filter] = PdfNames.FlateDecode;

                stream[PdfNames.DecodeParms] = null;
            }
        }

        /// <summary>
        /// Records, for each row an edge spans, the x of that edge in rows[y - yOffset], stepping
        /// Bresenham style. The first edge to reach a row sets [0], with -1 in [1], and any later
        /// edge overwrites [1]. Rows y0 to y1 - 1 are written, so an edge's end row is left to the
        /// edge that continues from it.
        /// </summary>
        void TraceEdge(int x0, int y0, int x1, int y1, int[][] rows, int yOffset)
        {
            // Order the endpoints so the loops always walk y upward; x moves with its y.
            if (y0 > y1)
            {
                int swap = y0;

                y0 = y1;

                y1 = swap;

                swap = x0;

                x0 = x1;

                x1 = swap;
            }

            // Direction of x steps: +1 when x grows, -1 otherwise, including when x does not
            // change.
            int diff_count, increments = (diff_count = x1 - x0) > 0 ? 1 : -1;

            int height;

            // Horizontal edge: only its start x is recorded, on its single row.
            if ((height = y1 - y0) <= 0)
            {
                if (rows[(y1 - yOffset)] == null)
                {
                    rows[(y1 - yOffset)] = new int[2];

                    rows[(y1 - yOffset)][0] = x0;

                    rows[(y1 - yOffset)][1] = -1;
                }
                else
                {
                    rows[(y1 - yOffset)][1] = x0;
                }

                return;
            }

            int x_diff;

            // Vertical edge: the same x is recorded on every row.
            if ((x_diff = Math.Abs(diff_count)) == 0)
            {
                for (int i = height; i > 0; i--)
                {
                    if (rows[y0 - yOffset + height - i] == null)
                    {
                        rows[y0 - yOffset + height - i] = new int[2];

                        rows[y0 - yOffset + height - i][0] = x0;

                        rows[y0 - yOffset + height - i][1] = -1;
                    }
                    else
                    {
                        rows[y0 - yOffset + height - i][1] = x0;
                    }
                }

                return;
            }

            // Edge at 45 degrees: x moves one pixel per row.
            if (x_diff == height)
            {
                for (int i = height; i > 0; i--)
                {
                    if (rows[y0 - yOffset + height - i] == null)
                    {
                        rows[y0 - yOffset + height - i] = new int[2];

                        rows[y0 - yOffset + height - i][0] = x0;

                        rows[y0 - yOffset + height - i][1] = -1;
                    }
                    else
                    {
                        rows[y0 - yOffset + height - i][1] = x0;
                    }

                    x0 += increments;
                }

                return;
            }


            int diff;
            // Steep edge: the error term diff gains x_diff each row, and x steps once diff passes
            // zero, after which height is taken off. From (0,0) to (2,4), rows 0 to 3 get x 0, 1,
            // 1, 2. A leftward edge starts diff at -height + 1.
            if (height > x_diff)
            {

                diff = diff_count >= 0 ? 0 : -height + 1;

                for (int i = height; i > 0; i--)
                {
                    if (rows[y0 - yOffset + height - i] == null)
                    {
                        rows[y0 - yOffset + height - i] = new int[2];

                        rows[y0 - yOffset + height - i][0] = x0;

                        rows[y0 - yOffset + height - i][1] = -1;
                    }
                    else
                    {
                        rows[y0 - yOffset + height - i][1] = x0;
                    }

                    if ((diff = diff + x_diff) > 0)
                    {
                        x0 += increments;

                        diff = diff - height;
                    }
                }

                return;
            }

            // Shallow edge: x advances by the whole part of x_diff / height each row, plus one
            // more whenever the accumulated remainder passes zero. From (0,0) to (10,4), rows 0 to
            // 3 get x 0, 3, 5, 8.
            int x_increments = (x_diff / height) * increments, remainder = x_diff % height;

            diff = diff_count >= 0 ? 0 : -height + 1;

            for (int i = height; i > 0; i--)
            {
                if (rows[y0 - yOffset + height - i] == null)
                {
                    rows[y0 - yOffset + height - i] = new int[2];

                    rows[y0 - yOffset + height - i][0] = x0;

                    rows[y0 - yOffset + height - i][1] = -1;
                }
                else
                {
                    rows[y0 - yOffset + height - i][1] = x0;
                }

                x0 += x_increments;

                if ((diff = diff + remainder) > 0)
                {
                    x0 += increments;

                    diff = diff - height;
                }
            }
        }

        /// <summary>
        /// Redacts a form XObject by running a nested writer of this class over its decoded
        /// content, then replacing the stream with the Flate-compressed result. Forms drawn inside
        /// it are handled by the nested writer in the same way.
        /// </summary>
        void RedactForm(PdfGraphicsState gState, RedactionContext service, PdfCosStream stream)
        {
            PdfCosArray matrixArray = stream[PdfNames.Matrix] as PdfCosArray;

            if (matrixArray != null)
            {
                PdfMatrix formMat = new PdfMatrix(matrixArray.GetDoubleArray());

                // The state is copied before the form Matrix is applied, so the caller's CTM on
                // the graphics stack is left unchanged.
                gState = new PdfGraphicsState(gState);

                gState.CTM.Multiply(formMat);
            }

            RedactionContentWriter formRedactionResourcesHandler = new RedactionContentWriter(new PdfFormXObject(stream), gState, workBuffer);

            // The form gets its own context built on its stream. The three parallel lists are
            // copied whole, so each index still pairs a rectangle with its type and partial flag.
            RedactionContext formRedactionService = new RedactionContext(stream);

            formRedactionService.Rectangles.AddRange(service.Rectangles);

            formRedactionService.RedactTypes.AddRange(service.RedactTypes);

            formRedactionService.PartialFlags.AddRange(service.PartialFlags);
            formRedactionResourcesHandler.Context = formRedactionService;

            formRedactionResourcesHandler.OutputStream = new PdfBlockStream();

            formRedactionResourcesHandler.ParseContent(stream.DecodedStream, true, true);

            // Rewound so that compression reads the rewritten content from its beginning.
            formRedactionResourcesHandler.OutputStream.Position = 0;

            stream[PdfNames.Filter] = PdfNames.FlateDecode;

            stream.InternalStream = Filter.Compress(formRedactionResourcesHandler.OutputStream);
        }
    }
}
