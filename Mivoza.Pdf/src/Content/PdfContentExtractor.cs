/*
 * Extracts content from one PDF page: visual objects, images, color spaces, an optional content
 * layer, raw operators, text fragments, lines, words and text search hits. Several extraction
 * paths read the page's Contents array, concatenate the decoded streams into one buffer with
 * newlines between them, run a specialised content parser over it, and then convert the page-space
 * coordinates to visual space through PageSpaceHelper. Text output is built in layers. Fragments
 * with glyph geometry come first; lines, plain text and search hits are derived from them by
 * comparing neighbouring fragments' corners against tolerances scaled by font size, and words are
 * a regular-expression search over that same joined text. The work buffer and the font encodings
 * are kept in fields and shared across calls on the same instance.
 */
namespace Mivoza.Pdf.Content
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Text.RegularExpressions;
    using Mivoza.Pdf;
    using Mivoza.Pdf.Content;
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.Core.Encodings;
    using Mivoza.Pdf.Core.Filters;
    using Mivoza.Pdf.Graphics;
    using Mivoza.Pdf.Graphics.Operators;
    using Mivoza.Pdf.NetStandard;
    using Mivoza.Pdf.Transforms;

    /// <summary>
    /// Holds one page plus state reused between calls. The text methods temporarily change options
    /// on the context they receive and set them back before returning.
    /// </summary>
    public class PdfContentExtractor
    {
        /// <summary>
        /// Work buffer handed to every parser. Each call that takes a context replaces it with
        /// context.WorkBuffer. ExtractImages and ExtractOptionalContentGroup allocate 1,048,576
        /// bytes (1 MiB) only when no earlier call has set it.
        /// </summary>
        private byte[] _maxBufferSize;

        private PdfPage _page;

        /// <summary>
        /// Font encodings given to every text and visual-object parser context this instance sets
        /// up, and exposed through Encodings.
        /// </summary>
        private PdfEncodingCollection _fonts;

        /// <summary>
        /// Fraction of a fragment's TransformedFontSize by which neighbouring fragments' Y values
        /// must differ to count as separate lines. For a 10-unit font the threshold is 3, so tops
        /// at 700 and 688 (difference 12) start a new line.
        /// </summary>
        private double yTolerance = 0.3;

        /// <summary>
        /// Fraction of TransformedFontSize that the horizontal gap between fragments must exceed
        /// before a space is inserted. At font size 10 the gap must be over 1.28, so a gap of 2
        /// gives a space and a gap of 1 does not.
        /// </summary>
        private double spaceTolerance = 0.128;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfContentExtractor"/> class.
        /// </summary>
        /// <param name="page">The PDF page.</param>
        public PdfContentExtractor(PdfPage page)
        {
            this._page = page;

            // Starts empty; parsers reach this collection through the contexts filled in by the
            // extraction methods.
            this._fonts = new Core.Encodings.PdfEncodingCollection();
        }

        /// <summary>
        /// Gets the collection of font encodings.
        /// </summary>
        /// <value>
        /// Collection of the font encodings.
        /// </value>
        public PdfEncodingCollection Encodings
        {
            get
            {
                return this._fonts;
            }
        }

        /// <summary>
        /// Extracts the color spaces from the PDF page.
        /// </summary>
        /// <returns>PdfColorSpaceCollection.</returns>
        public PdfColorSpaceCollection ExtractColorSpaces()
        {
            var list = new List<PdfColorSpace>();

            // Color spaces come only from the page container's own Resources dictionary. When
            // Resources or its ColorSpace entry is missing or not a dictionary, the as casts yield
            // null and an empty collection is returned.
            var resources = this._page.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;

            if (resources != null)
            {
                var colorSpaces = resources[PdfNames.ColorSpace] as PdfCosDictionary;

                if (colorSpaces != null)
                {
                    foreach (var name in colorSpaces.Keys)
                    {
                        // Each named entry is converted on its own, so the result holds one color
                        // space per key, in the dictionary's key order.
                        var colorSpace = PdfColorSpace.CreateFromCosColorSpace(colorSpaces[name]);

                        list.Add(colorSpace);
                    }
                }
            }

            return new Mivoza.Pdf.Graphics.PdfColorSpaceCollection(list);
        }

        /// <summary>
        /// Extracts visual objects from the page.
        /// </summary>
        /// <param name="includeImageData">Indicates if image data must be extracted.</param>
        /// <returns></returns>
        public PdfVisualObjectCollection ExtractVisualObjects(bool includeImageData)
        {
            // Passes false for keepGraphicContainers; the next overload then supplies a new
            // extraction context.
            return this.ExtractVisualObjects(includeImageData, false);
        }

        /// <summary>
        /// Extracts visual objects from the page.
        /// </summary>
        /// <param name="includeImageData">Indicates if image data must extracted.</param>
        /// <param name="keepGraphicContainers">if set to <c>true</c> the extractor preserves the graphic containers relationship.</param>
        /// <returns></returns>
        public PdfVisualObjectCollection ExtractVisualObjects(bool includeImageData, bool keepGraphicContainers)
        {
            return this.ExtractVisualObjects(includeImageData, keepGraphicContainers, new PdfContentExtractionContext());
        }

        /// <summary>
        /// Extracts visual objects from the page.
        /// </summary>
        /// <param name="includeImageData">Indicates if image data must extracted.</param>
        /// <param name="keepGraphicContainers">if set to <c>true</c> the extractor preserves the graphic containers relationship.</param>
        /// <param name="context">The context of the extraction process.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">context</exception>
        public PdfVisualObjectCollection ExtractVisualObjects(bool includeImageData, bool keepGraphicContainers, PdfContentExtractionContext context)
        {
            if (context == null) { throw new ArgumentNullException("context"); }

            // The context's work buffer replaces any buffer stored by an earlier call and is
            // passed to the parser below.
            this._maxBufferSize = context.WorkBuffer;

            var graphicElementCollection = new PdfVisualObjectCollection(new List<PdfVisualObject>());

            // Only a Contents array is handled. If Contents is a single stream or is absent, the
            // cast gives null and an empty collection is returned.
            var pageContentArray = this._page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;

            if (pageContentArray != null)
            {
                var contentParser = new VisualObjectContentParser(this._page, -1, this._maxBufferSize);

                // The helper context carries the resources, the encodings and both flags into the
                // parser, so it must be filled before ParseContent runs.
                context.ExtractionHelper.Resources = this._page.ContentStreamContainer;

                context.ExtractionHelper.Encodings = this._fonts;

                context.ExtractionHelper.IncludeImageData = includeImageData;

                context.ExtractionHelper.KeepGraphicContainers = keepGraphicContainers;

                contentParser.Context = context.ExtractionHelper;

                // The decoded streams are appended into one buffer so the page parses as a single
                // content stream, as PDF lets the content of a page span several streams. The
                // newline byte (10) written after each stream keeps the last token of one stream
                // from running into the first token of the next.
                var streamAggregated = new PdfBlockStream();

                for (int i = 0; i < pageContentArray.Length; i++)
                {
                    // Array entries that are not streams are skipped.
                    var stream = pageContentArray[i] as PdfCosStream;

                    if (stream != null)
                    {
                        stream.DecodedStream.WriteTo(streamAggregated);

                        streamAggregated.WriteByte(10);
                    }
                }

                // Rewinds so parsing starts at the first aggregated byte rather than at the end,
                // where writing stopped.
                streamAggregated.Position = 0;

                contentParser.ParseContent(streamAggregated, true, true);

                // Coordinates are converted after parsing, so the returned objects are in visual
                // space.
                this.TransformVisualObjectCoordinates(contentParser.VisualObjects);

                graphicElementCollection = new PdfVisualObjectCollection(contentParser.VisualObjects);
            }

            return graphicElementCollection;
        }

        /// <summary>
        /// Walks a visual-object list and replaces each page-space point with its visual-space
        /// equivalent from PageSpaceHelper.PageToVisual. Form XObjects recurse into their children,
        /// so nested objects at any depth are converted too.
        /// </summary>
        private void TransformVisualObjectCoordinates(IList<PdfVisualObject> collection)
        {
            for (int j = 0; j < collection.Count; j++)
            {
                if (collection[j].Type == PdfVisualObjectType.Image)
                {
                    var imgGVisaulObj = collection[j] as PdfImageVisualObject;

                    for (int k = 0; k < imgGVisaulObj.Image.ImageCorners.Length; k++)
                    {
                        // Each image corner is overwritten with its converted value.
                        imgGVisaulObj.Image.ImageCorners[k] = PageSpaceHelper.PageToVisual(imgGVisaulObj.Image.ImageCorners[k], this._page);
                    }
                }
                else if (collection[j].Type == PdfVisualObjectType.FormXObject)
                {
                    var formGVisaulObj = collection[j] as PdfFormXObjectVisualObject;

                    for (int k = 0; k < formGVisaulObj.FormXObjectCorners.Length; k++)
                    {
                        formGVisaulObj.FormXObjectCorners[k] = PageSpaceHelper.PageToVisual(formGVisaulObj.FormXObjectCorners[k], this._page);
                    }

                    // The form's own corners are done above; its contained objects are converted
                    // by the recursive call.
                    this.TransformVisualObjectCoordinates(formGVisaulObj.VisualObjects);
                }
                else if (collection[j].Type == PdfVisualObjectType.Text)
                {
                    var txtFragment = (collection[j] as PdfTextVisualObject).TextFragment;

                    for (int k = 0; k < txtFragment.Glyphs.Count; k++)
                    {
                        var glyph = txtFragment.Glyphs[k];

                        for (int l = 0; l < glyph.GlyphCorners.Length; l++)
                        {
                            glyph.GlyphCorners[l] = PageSpaceHelper.PageToVisual(glyph.GlyphCorners[l], this._page);
                        }
                    }

                    // Fragment corners are rebuilt from the converted glyphs rather than converted
                    // on their own: corners 0 and 3 come from the first glyph, and corners 1 and 2
                    // come from the last. A fragment with no glyphs keeps its corners as they
                    // were.
                    if (txtFragment.Glyphs.Count > 0)
                    {
                        txtFragment.FragmentCorners[0] = txtFragment.Glyphs[0].GlyphCorners[0];
                        txtFragment.FragmentCorners[1] = txtFragment.Glyphs[txtFragment.Glyphs.Count - 1].GlyphCorners[1];
                        txtFragment.FragmentCorners[2] = txtFragment.Glyphs[txtFragment.Glyphs.Count - 1].GlyphCorners[2];
                        txtFragment.FragmentCorners[3] = txtFragment.Glyphs[0].GlyphCorners[3];
                    }
                }
                else
                {
                    if (collection[j].Type == PdfVisualObjectType.Path)
                    {
                        var pathGVisaulObj = collection[j] as PdfPathVisualObject;

                        for (int k = 0; k < pathGVisaulObj.PathItems.Count; k++)
                        {
                            // Items whose Points is null have nothing to convert.
                            if (pathGVisaulObj.PathItems[k].Points != null)
                            {
                                for (int m = 0; m < pathGVisaulObj.PathItems[k].Points.Length; m++)
                                {
                                    pathGVisaulObj.PathItems[k].Points[m] = PageSpaceHelper.PageToVisual(pathGVisaulObj.PathItems[k].Points[m], this._page);
                                }
                            }

                            // Rectangle items are normalized so that Points[0] holds the smaller X
                            // and Y and Points[1] the larger ones, whatever order conversion left
                            // them in. For example, (100,50) and (20,80) become (20,50) and
                            // (100,80).
                            if (pathGVisaulObj.PathItems[k].Type == PdfPathItemType.Rectangle)
                            {
                                var pt1 = new PdfPoint(Math.Min(pathGVisaulObj.PathItems[k].Points[0].X, pathGVisaulObj.PathItems[k].Points[1].X), Math.Min(pathGVisaulObj.PathItems[k].Points[0].Y, pathGVisaulObj.PathItems[k].Points[1].Y));

                                var pt2 = new PdfPoint(Math.Max(pathGVisaulObj.PathItems[k].Points[0].X, pathGVisaulObj.PathItems[k].Points[1].X), Math.Max(pathGVisaulObj.PathItems[k].Points[0].Y, pathGVisaulObj.PathItems[k].Points[1].Y));

                                pathGVisaulObj.PathItems[k].Points[0] = pt1;

                                pathGVisaulObj.PathItems[k].Points[1] = pt2;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Extracts images from the PDF page.
        /// </summary>
        /// <param name="includeImageData">Indicates if image data must be extracted.</param>
        /// <returns></returns>
        public PdfVisualImageCollection ExtractImages(bool includeImageData)
        {
            // A buffer left by an earlier call is reused. Otherwise a 1 MiB (1,048,576-byte)
            // buffer is allocated and kept for later calls.
            if (this._maxBufferSize == null)
            {
                this._maxBufferSize = new byte[1048576];
            }

            var imageCollection = new PdfVisualImageCollection(new List<PdfVisualImage>());

            var pageContentArray = this._page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;

            if (pageContentArray != null)
            {
                var contentParser = new ImageExtractionParser(this._page, this._maxBufferSize);

                contentParser.DecodeImages = includeImageData;

                contentParser.Context = this._page.ContentStreamContainer;

                // Unlike visual-object extraction, the streams are not concatenated. The same
                // parser instance parses each stream separately, in array order.
                for (int i = 0; i < pageContentArray.Length; i++)
                {
                    var stream = pageContentArray[i] as PdfCosStream;

                    if (stream != null)
                    {
                        contentParser.ParseContent(stream.DecodedStream, false, false);
                    }
                }

                // Called once, after the last stream, before the parser's Images list is read.
                contentParser.HandleEndParsing();

                // Image corners are converted to visual space in place before the list is wrapped.
                for (int i = 0; i < contentParser.Images.Count; i++)
                {
                    for (int j = 0; j < contentParser.Images[i].ImageCorners.Length; j++)
                    {
                        contentParser.Images[i].ImageCorners[j] = PageSpaceHelper.PageToVisual(contentParser.Images[i].ImageCorners[j], this._page);
                    }
                }

                imageCollection = new Mivoza.Pdf.Content.PdfVisualImageCollection(contentParser.Images);
            }

            return imageCollection;
        }

        /// <summary>
        /// Extracts the optional content group from the page.
        /// </summary>
        /// <param name="ocgName">Name of the optional content group.</param>
        /// <returns>PdfPageOptionalContent.</returns>
        public PdfPageOptionalContent ExtractOptionalContentGroup(string ocgName)
        {
            if (this._maxBufferSize == null)
            {
                this._maxBufferSize = new byte[1048576];
            }

            // Stays null when the page has no Contents array or when the parser collects no bytes
            // for the named group.
            PdfPageOptionalContent optionalContentGroup = null;

            var pageContentArray = this._page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;

            if (pageContentArray != null)
            {
                var contentParser = new LayerContentExtractor(this._page, this._maxBufferSize);

                // LayerName selects the group. The parser's ContentStream and Resources are read
                // back after parsing to build the result.
                contentParser.LayerName = ocgName;

                contentParser.Context = this._page.ContentStreamContainer;

                for (int i = 0; i < pageContentArray.Length; i++)
                {
                    var stream = pageContentArray[i] as PdfCosStream;

                    if (stream != null)
                    {
                        contentParser.ParseContent(stream.DecodedStream, false, false);
                    }
                }

                contentParser.HandleEndParsing();

                // An empty ContentStream means nothing belonged to the group, and null is
                // returned.
                if (contentParser.ContentStream.Length > 0)
                {
                    // Rewinds the collected content so Compress reads it from the start.
                    contentParser.ContentStream.Position = 0;

                    var tempstream = new PdfCosStream();

                    // The compressed bytes become the new stream's data, and Filter is set to
                    // FlateDecode to describe them.
                    tempstream.InternalStream = contentParser.ContentStream.Compress();

                    tempstream[PdfNames.Filter] = PdfNames.FlateDecode;

                    // The page-like dictionary pairs the extracted content and its resources with
                    // the source page's MediaBox, CropBox and Rotate entries, so the layer keeps
                    // the page's geometry.
                    optionalContentGroup = new PdfPageOptionalContent(new PdfCosDictionary()
                    {
                        [PdfNames.Contents] = tempstream,
                        [PdfNames.Resources] = contentParser.Resources,
                        [PdfNames.MediaBox] = this._page.ContentStreamContainer[PdfNames.MediaBox],
                        [PdfNames.CropBox] = this._page.ContentStreamContainer[PdfNames.CropBox],
                        [PdfNames.Rotate] = this._page.ContentStreamContainer[PdfNames.Rotate]
                    });
                }
            }

            return optionalContentGroup;
        }

        /// <summary>
        /// Extracts the text fragments from the PDF page.
        /// </summary>
        /// <returns></returns>
        public PdfTextFragmentCollection ExtractTextFragments()
        {
            return this.ExtractTextFragments(new PdfContentExtractionContext());
        }

        /// <summary>
        /// Extracts the text fragments from the PDF page.
        /// </summary>
        /// <returns></returns>
        public PdfTextFragmentCollection ExtractTextFragments(PdfContentExtractionContext context)
        {
            if (context == null) { throw new ArgumentNullException("context"); }

            this._maxBufferSize = context.WorkBuffer;

            PdfTextFragmentCollection textCollection = null;

            // Extended mode parses glyph geometry with ColorTextContentParser. Otherwise only
            // strings are extracted, so callers that need positions must set
            // EnableExtendedInformation.
            if (context.TextExtractionOptions.EnableExtendedInformation == true)
            {
                var extendedInformationParser = new ColorTextContentParser(this._maxBufferSize);

                textCollection = this.ExtractExtendedTextFragments(extendedInformationParser, context);
            }
            else
            {
                // ExtractTextItems reads the work buffer stored just above.
                var textArray = this.ExtractTextItems(context);

                var textFragments = new List<PdfTextFragment>();

                for (int i = 0; i < textArray.Count; i++)
                {
                    // These fragments carry no geometry: both corner arrays are set to null, and
                    // the constructor gets null.
                    var txtFragment = new PdfTextFragment(null);

                    txtFragment.FragmentCorners = null;

                    txtFragment.TypographicFragmentCorners = null;

                    txtFragment.Text = textArray[i];

                    textFragments.Add(txtFragment);
                }

                textCollection = new PdfTextFragmentCollection(textFragments);
            }

            return textCollection;
        }

        /// <summary>
        /// Parses the whole page with the parser the caller chose and returns its fragments with
        /// glyph corners in visual space. This method fills the parser's container and context
        /// before parsing, so any TextContentParser subtype can be passed in.
        /// </summary>
        private PdfTextFragmentCollection ExtractExtendedTextFragments(TextContentParser extendedInformationParser, PdfContentExtractionContext context)
        {
            var textCollection = new PdfTextFragmentCollection(new List<PdfTextFragment>());

            var pageContentArray = this._page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;

            if (pageContentArray != null)
            {
                // Caller bounds given in visual space are converted to page space and stored as
                // TextConsiderationBounds on the context the parser receives.
                if (context.TextExtractor.Options != null)
                {
                    if (context.TextExtractor.Options.VisualExtractionBounds != null)
                    {
                        context.TextExtractor.Options.TextConsiderationBounds = PageSpaceHelper.VisualToPageRectangle(context.TextExtractor.Options.VisualExtractionBounds, this._page);
                    }
                }

                extendedInformationParser.SetContainer(this._page);

                context.TextExtractor.Resources = this._page.ContentStreamContainer;

                context.TextExtractor.Encodings = this._fonts;

                extendedInformationParser.Context = context.TextExtractor;

                var streamAggregated = new PdfBlockStream();

                for (int i = 0; i < pageContentArray.Length; i++)
                {
                    var stream = pageContentArray[i] as PdfCosStream;

                    if (stream != null)
                    {
                        stream.DecodedStream.WriteTo(streamAggregated);

                        streamAggregated.WriteByte(10);
                    }
                }

                streamAggregated.Position = 0;

                extendedInformationParser.ParseContent(streamAggregated, true, true);

                if (context.TextExtractor.Options != null)
                {
                    if (context.TextExtractor.Options.VisualExtractionBounds != null)
                    {
                        // With bounds active, fragments left with no glyphs are dropped. The loop
                        // runs backwards so RemoveAt does not shift entries still to be checked.
                        for (int i = extendedInformationParser.Fragments.Count - 1; i >= 0; i--)
                        {
                            if (extendedInformationParser.Fragments[i].Glyphs.Count == 0)
                            {
                                extendedInformationParser.Fragments.RemoveAt(i);
                            }
                        }
                    }
                }

                textCollection = new PdfTextFragmentCollection(extendedInformationParser.Fragments);

                // The crop box is preferred, and the media box is used when the page has none. The
                // box bounds and the rotation are read once, for the whole loop.
                var mediaBox = this._page.CropBox;

                if (mediaBox == null) { mediaBox = this._page.MediaBox; }

                int pageRotation = this._page.Rotation;

                double MediaBoxLLX = mediaBox.LLX;

                double MediaBoxLLY = mediaBox.LLY;

                double MediaBoxURX = mediaBox.URX;

                double MediaBoxURY = mediaBox.URY;

                for (int j = 0; j < textCollection.Count; j++)
                {
                    var txtFragment = textCollection[j];

                    for (int k = 0; k < txtFragment.Glyphs.Count; k++)
                    {
                        var glyph = txtFragment.Glyphs[k];

                        for (int l = 0; l < glyph.GlyphCorners.Length; l++)
                        {
                            // Both the glyph's outline corners and its typographic corners go
                            // through PageToVisual with the captured box bounds and rotation.
                            PageSpaceHelper.PageToVisual(glyph.GlyphCorners[l], MediaBoxLLX, MediaBoxLLY, MediaBoxURX, MediaBoxURY, pageRotation);

                            PageSpaceHelper.PageToVisual(glyph.TypographicGlyphCorners[l], MediaBoxLLX, MediaBoxLLY, MediaBoxURX, MediaBoxURY, pageRotation);
                        }
                    }

                    // Fragment corners are recomputed from the glyphs once all of them are
                    // handled.
                    txtFragment.UpdateFragmentCorners();
                }
            }

            return textCollection;
        }

        /// <summary>
        /// Plain-text path. It aggregates the streams like the other parsers and returns the
        /// parser's TextItems in order, without positions. It returns an empty list when Contents
        /// is not an array.
        /// </summary>
        private List<string> ExtractTextItems(PdfContentExtractionContext context)
        {
            var textItems = new List<string>();

            var pageContentArray = this._page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;

            if (pageContentArray != null)
            {
                var contentParser = new TextContentParser(this._maxBufferSize);

                contentParser.SetContainer(this._page);

                context.TextExtractor.Resources = this._page.ContentStreamContainer;

                context.TextExtractor.Encodings = this._fonts;

                contentParser.Context = context.TextExtractor;

                var streamAggregated = new PdfBlockStream();

                for (int i = 0; i < pageContentArray.Length; i++)
                {
                    var stream = pageContentArray[i] as PdfCosStream;

                    if (stream != null)
                    {
                        stream.DecodedStream.WriteTo(streamAggregated);

                        streamAggregated.WriteByte(10);
                    }
                }

                streamAggregated.Position = 0;

                contentParser.ParseContent(streamAggregated, true, true);

                textItems.AddRange(contentParser.TextItems);
            }

            return textItems;
        }

        /// <summary>
        /// Extracts a string text from the PDF page.
        /// </summary>
        /// <returns></returns>
        public string ExtractText()
        {
            return this.ExtractText(new PdfContentExtractionContext());
        }

        /// <summary>
        /// Extracts a string text from the PDF page.
        /// </summary>
        /// <returns></returns>
        public string ExtractText(PdfContentExtractionContext context)
        {
            if (context == null) { throw new ArgumentNullException("context"); }

            this._maxBufferSize = context.WorkBuffer;

            var strBlder = new StringBuilder();

            // Extended mode rebuilds reading text from fragment geometry; otherwise each plain
            // text item is followed by a line break.
            if (context.TextExtractionOptions.EnableExtendedInformation == true)
            {
                // Unlike ExtractTextFragments, this path uses TextContentParser for the fragments.
                var extendedInformationParser = new TextContentParser(this._maxBufferSize);

                var textCollection = this.ExtractExtendedTextFragments(extendedInformationParser, context);

                for (int i = 0; i < textCollection.Count; i++)
                {
                    if (i > 0)
                    {
                        // A line break needs both the corner 0 and the corner 3 Y values to differ
                        // from the previous fragment's by more than yTolerance times the current
                        // font size. At size 12 the threshold is 3.6, and a shift in only one of
                        // the two corners keeps the same line.
                        if (Math.Abs(textCollection[i - 1].FragmentCorners[0].Y - textCollection[i].FragmentCorners[0].Y) > textCollection[i].TransformedFontSize * this.yTolerance &&
                            Math.Abs(textCollection[i - 1].FragmentCorners[3].Y - textCollection[i].FragmentCorners[3].Y) > textCollection[i].TransformedFontSize * this.yTolerance)
                        {
                            strBlder.Append("\r\n");
                        }
                        else
                        {
                            // On the same line, a space is inserted when the gap from the previous
                            // fragment's corner 2 X to this fragment's corner 0 X exceeds
                            // spaceTolerance times the font size. It is skipped when the fragment
                            // already begins with a space; an empty fragment text still gets one.
                            if (Math.Abs(textCollection[i].FragmentCorners[0].X - textCollection[i - 1].FragmentCorners[2].X) > textCollection[i].TransformedFontSize * this.spaceTolerance)
                            {
                                if (textCollection[i].Text.Length == 0 || textCollection[i].Text[0] != ' ')
                                {
                                    strBlder.Append(" ");
                                }
                            }
                        }
                    }

                    strBlder.Append(textCollection[i].Text);
                }
            }
            else
            {
                var textItems = this.ExtractTextItems(context);

                for (int i = 0; i < textItems.Count; i++)
                {
                    // Every item, including the last, ends with \r\n.
                    strBlder.Append(textItems[i] + "\r\n");
                }
            }

            return strBlder.ToString();
        }

        /// <summary>
        /// Extracts the lines from the PDF page.
        /// </summary>
        /// <returns></returns>
        public PdfTextLineCollection ExtractTextLines()
        {
            return this.ExtractTextLines(new PdfContentExtractionContext());
        }

        /// <summary>
        /// Extracts the lines from the PDF page.
        /// </summary>
        /// <returns></returns>
        public PdfTextLineCollection ExtractTextLines(PdfContentExtractionContext context)
        {
            if (context == null) { throw new ArgumentNullException("context"); }

            this._maxBufferSize = context.WorkBuffer;

            // Extended information is forced on so fragments carry geometry. The caller's setting
            // is saved here and restored before returning.
            var temp = context.TextExtractionOptions.EnableExtendedInformation;

            context.TextExtractionOptions.EnableExtendedInformation = true;

            var nextLine = new List<PdfTextLine>();

            var nextFrag = new List<PdfTextFragment>();

            var extendedInformationParser = new TextContentParser(this._maxBufferSize);

            var textCollection = this.ExtractExtendedTextFragments(extendedInformationParser, context);

            for (int i = 0; i < textCollection.Count; i++)
            {
                if (i > 0)
                {
                    // Uses the same two-corner test as ExtractText. The current group is closed as
                    // a line only when both Y differences exceed the threshold, and the current
                    // fragment then starts the next group.
                    if (Math.Abs(textCollection[i - 1].FragmentCorners[0].Y - textCollection[i].FragmentCorners[0].Y) > textCollection[i].TransformedFontSize * this.yTolerance)
                    {
                        if (Math.Abs(textCollection[i - 1].FragmentCorners[3].Y - textCollection[i].FragmentCorners[3].Y) > textCollection[i].TransformedFontSize * this.yTolerance)
                        {
                            var line = new PdfTextLine();

                            line.TextFragments = new PdfTextFragmentCollection(nextFrag);

                            // Line text is assembled with the same space tolerance used for
                            // fragment gaps.
                            line.GenerateText(this.spaceTolerance);

                            nextLine.Add(line);

                            nextFrag = new List<PdfTextFragment>();
                        }
                    }
                }

                nextFrag.Add(textCollection[i]);
            }

            // The last group is never closed inside the loop, so it is flushed here. With no
            // fragments, no line is produced.
            if (nextFrag.Count > 0)
            {
                var line = new PdfTextLine();

                line.TextFragments = new PdfTextFragmentCollection(nextFrag);

                line.GenerateText(this.spaceTolerance);

                nextLine.Add(line);
            }

            context.TextExtractionOptions.EnableExtendedInformation = temp;

            return new PdfTextLineCollection(nextLine);
        }

        /// <summary>
        /// Extracts the words from the PDF page.
        /// </summary>
        /// <returns></returns>
        public PdfTextWordCollection ExtractWords()
        {
            return this.ExtractWords(new PdfContentExtractionContext());
        }

        /// <summary>
        /// Extracts the words from the PDF page.
        /// </summary>
        /// <returns></returns>
        public PdfTextWordCollection ExtractWords(PdfContentExtractionContext context)
        {
            if (context == null) { throw new ArgumentNullException("context"); }

            this._maxBufferSize = context.WorkBuffer;

            // Extended information is forced on, and the visual bounds are cleared so the search
            // below covers the whole page. Both settings are restored afterwards, and the bounds
            // are then applied to whole words instead.
            var tmp1 = context.TextExtractionOptions.EnableExtendedInformation;

            context.TextExtractionOptions.EnableExtendedInformation = true;

            var entry = context.TextExtractionOptions.VisualExtractionBounds;

            context.TextExtractionOptions.VisualExtractionBounds = null;

            // The pattern matches runs of non-whitespace that start and end on word boundaries,
            // which trims surrounding punctuation: in "(abc)" the match is "abc".
            var rteCollection = this.SearchText("(\\b[^\\s]+\\b)", PdfTextSearchOptions.RegExSearch, context);

            context.TextExtractionOptions.VisualExtractionBounds = entry;

            var result = new List<PdfTextWord>();

            for (int i = 0; i < rteCollection.Count; i++)
            {
                var txtWord = new PdfTextWord(rteCollection[i].Text);

                txtWord.TextFragments = rteCollection[i].TextFragments;

                result.Add(txtWord);
            }

            if (context.TextExtractionOptions != null)
            {
                if (context.TextExtractionOptions.VisualExtractionBounds != null)
                {
                    var extent = context.TextExtractionOptions.VisualExtractionBounds;

                    var count = 0;

                    // Words are filtered by how many of their corners lie inside the bounds,
                    // walking backwards so removals do not skip entries.
                    for (int m = result.Count - 1; m >= 0; m--)
                    {
                        count = 0;

                        var points = result[m].WordCorners;

                        for (int j = 0; j < points.Length; j++)
                        {
                           if (extent.IsPointInRectangle(points[j]))
                            {
                                count++;

                                // With partial matches, one corner inside is enough, so counting
                                // stops there.
                                if (context.TextExtractionOptions.IncludePartialMatches)
                                {
                                    break;
                                }
                            }
                        }

                        // Traced through: with IncludePartialMatches, a count of 0 removes the
                        // word and a count of 1 keeps it. Without it, a word stays only when all 4
                        // corners are inside, so 3 of 4 removes it.
                        if (count == 0 || context.TextExtractionOptions.IncludePartialMatches == false)
                        {
                            if (count != 4)
                            {
                                result.RemoveAt(m);
                            }
                        }
                    }
                }
            }

            context.TextExtractionOptions.EnableExtendedInformation = tmp1;

            return new PdfTextWordCollection(result);
        }

        /// <summary>
        /// Extracts the content stream operators from the PDF page.
        /// </summary>
        /// <returns></returns>
        public PdfContentStreamOperatorCollection ExtractContentStreamOperators()
        {
            // Operators are gathered by a collector device that PdfPageTransformer drives over the
            // page. No buffer or encoding state of this class is involved.
            var device = new ContentOperatorCollector();

            var ptProcessor = new PdfPageTransformer(this._page);

            ptProcessor.ApplyTransform(device);

            return device.Operators;
        }

        /// <summary>
        /// Searches a specified text contents into page content.
        /// </summary>
        /// <param name="text">Text to find.</param>
        /// <returns></returns>
        public PdfTextSearchResultCollection SearchText(string text)
        {
            // Defaults to a case-insensitive plain search.
            return this.SearchText(text, PdfTextSearchOptions.CaseInsensitiveSearch);
        }

        /// <summary>
        /// Searches a specified text contents into page content.
        /// </summary>
        /// <param name="text" >Text to find.</param>
        /// <param name="searchOptions">Text search options.</param>
        /// <returns></returns>
        public PdfTextSearchResultCollection SearchText(string text, PdfTextSearchOptions searchOptions)
        {
              return this.SearchText(text, searchOptions, new PdfContentExtractionContext());
        }

        /// <summary>
        /// Searches a specified text contents into page content.
        /// </summary>
        /// <param name="text">Text to find.</param>
        /// <param name="searchOptions">Text search options.</param>
        /// <param name="context">The context of the extraction process.</param>
        /// <returns></returns>
        public PdfTextSearchResultCollection SearchText(string text, PdfTextSearchOptions searchOptions, PdfContentExtractionContext context)
        {
            if (context == null) { throw new ArgumentNullException("context"); }

            // Null or empty text is rejected before any extraction work.
            if (text == null || text.Length == 0) { throw new ArgumentException("text cannot be null or empty"); }

            this._maxBufferSize = context.WorkBuffer;

            var searchResults = new List<PdfTextSearchResult>();

            var strBlder = new StringBuilder();

            // Geometry is needed to map hits back to glyphs, so extended information is forced on
            // for the fragment extraction and the caller's setting is restored right after.
            var temp = context.TextExtractionOptions.EnableExtendedInformation;

            context.TextExtractionOptions.EnableExtendedInformation = true;

            var textFragments = this.ExtractTextFragments(context);

            context.TextExtractionOptions.EnableExtendedInformation = temp;

            // txtIndexDict[i] records where fragment i's text starts in the joined string; one
            // extra slot holds an end marker.
            var txtIndexDict = new int[textFragments.Count + 1];

            for (int i = 0; i < textFragments.Count; i++)
            {
                if (i > 0)
                {
                    // Fragments are joined with the same line and gap tests as ExtractText. A line
                    // change becomes a single space, or nothing with IgnoreNewLineSpace, so hits
                    // can span lines.
                    if (Math.Abs(textFragments[i - 1].FragmentCorners[0].Y - textFragments[i].FragmentCorners[0].Y) > textFragments[i].TransformedFontSize * this.yTolerance &&
                        Math.Abs(textFragments[i - 1].FragmentCorners[3].Y - textFragments[i].FragmentCorners[3].Y) > textFragments[i].TransformedFontSize * this.yTolerance)
                    {
                        if ((searchOptions & PdfTextSearchOptions.IgnoreNewLineSpace) == 0) strBlder.Append(" ");
                    }
                    else
                    {
                        if (Math.Abs(textFragments[i].FragmentCorners[0].X - textFragments[i - 1].FragmentCorners[2].X) > textFragments[i].TransformedFontSize * this.spaceTolerance)
                        {
                            if (textFragments[i].Text.Length == 0 || textFragments[i].Text[0] != ' ')
                            {
                                strBlder.Append(" ");
                            }
                        }
                    }
                }

                // The start offset is taken after any separator, so separators belong to the gap
                // before a fragment.
                txtIndexDict[i] = strBlder.Length;

                strBlder.Append(textFragments[i].Text);
            }

            // A very large end marker, so the lookup loop below stops after the last real
            // fragment.
            txtIndexDict[textFragments.Count] = 999999999;

            var extractedText = strBlder.ToString();

            var matchedText = new List<string>();

            var foundIndex = new List<int>();

            this.FindMatches(extractedText, text, searchOptions, matchedText, foundIndex);

            var beginObject = 0;

            var searchString = "";

            for (int i = 0; i < matchedText.Count; i++)
            {
                beginObject = foundIndex[i];

                // From here on, text is the matched string. That is the regex match, or for plain
                // searches the pattern, lower-cased unless CaseSensitiveSearch is set.
                text = matchedText[i];

                searchString = text.ToLower();

                var fragmentIndex = 0;

                // Finds the last fragment whose start offset is at or below the hit's start. With
                // starts [0, 6, 12] and a hit at 8, the loop stops at index 2, and the decrement
                // gives fragment 1 with offset 2 inside it.
                for (fragmentIndex = 0; beginObject >= txtIndexDict[fragmentIndex]; fragmentIndex++) ;

                fragmentIndex--;

                var substrStartIndex = beginObject - txtIndexDict[fragmentIndex];

                var subIndexGlyph = 0;

                // When glyph count and text length differ, a glyph can carry more than one
                // character. The starting glyph is then found by adding glyph texts until their
                // length reaches the offset: with glyphs "fi", "n", "d" and offset 2, the walk
                // stops at glyph 1. Otherwise the offset is used directly as the glyph index.
                if (textFragments[fragmentIndex].Glyphs.Count != textFragments[fragmentIndex].Text.Length && substrStartIndex > 0)
                {
                    var sb = new StringBuilder();

                    var m_Glyph = textFragments[fragmentIndex].Glyphs;

                    subIndexGlyph = 0;

                    for (int k = 0; k < m_Glyph.Count; k++)
                    {
                        if (substrStartIndex <= sb.Length) { break; }

                        sb.Append(m_Glyph[k].Text);

                        subIndexGlyph++;
                    }
                }
                else
                {
                    subIndexGlyph = substrStartIndex;
                }

                // Remembers where the slice of the current fragment starts, since subIndexGlyph
                // advances as glyphs are consumed.
                var subStrIndexGlyph = subIndexGlyph;

                var textprocessed = 0;

                var extractedTextFragments = new List<PdfTextFragment>();

                // Walks glyphs forward until the matched text is used up. Each glyph's lower-cased
                // text is looked up in the matched string from the current position, ignoring
                // case.
                while ((textprocessed < text.Length) && (subIndexGlyph < textFragments[fragmentIndex].Glyphs.Count))
                {
                    var _textGlyph = textFragments[fragmentIndex].Glyphs[subIndexGlyph].Text.ToLower();

                    var index = searchString.IndexOf(_textGlyph, textprocessed, StringComparison.OrdinalIgnoreCase);

                    // A glyph text that is not found is shortened from the end, one character at a
                    // time, until it is found or one character remains.
                    while (index == -1 && _textGlyph.Length > 1)
                    {
                        _textGlyph = _textGlyph.Substring(0, _textGlyph.Length - 1);

                        index = searchString.IndexOf(_textGlyph, textprocessed, StringComparison.OrdinalIgnoreCase);
                    };

                    // Moves past the glyph text just located, so the next glyph is searched after
                    // it.
                    textprocessed = index + _textGlyph.Length;

                    subIndexGlyph++;

                    // A hit running past the fragment's last glyph closes a sub-fragment reaching
                    // to the end of that fragment and continues at glyph 0 of the next one, so one
                    // result can span several fragments.
                    if (subIndexGlyph >= textFragments[fragmentIndex].Glyphs.Count)
                    {
                        var temptxtFragment = textFragments[fragmentIndex].CreateSubFragment(subStrIndexGlyph, subIndexGlyph - subStrIndexGlyph);

                        extractedTextFragments.Add(temptxtFragment);

                        fragmentIndex++;

                        subStrIndexGlyph = 0;

                        subIndexGlyph = 0;
                    }
                }

                // Closes the range of glyphs consumed in the final fragment.
                if (subStrIndexGlyph != subIndexGlyph)
                {
                    var temptxtFragment = textFragments[fragmentIndex].CreateSubFragment(subStrIndexGlyph, subIndexGlyph - subStrIndexGlyph);

                    extractedTextFragments.Add(temptxtFragment);
                }

                // If no glyph range was captured, the whole starting fragment is used for the hit.
                if (extractedTextFragments.Count == 0)
                {
                    extractedTextFragments.Add(textFragments[fragmentIndex]);
                }

                var searchResult = new PdfTextSearchResult(text);

                searchResult.TextFragments = new PdfTextFragmentCollection(extractedTextFragments);

                searchResults.Add(searchResult);
            }

            return new PdfTextSearchResultCollection(searchResults);
        }

        /// <summary>
        /// Fills matches and matchIndexes in parallel, one entry per hit, in order of position in
        /// source.
        /// </summary>
        private void FindMatches(string source, string pattern, PdfTextSearchOptions searchOptions, List<string> matches, List<int> matchIndexes)
        {
            // Regex mode builds the pattern with RegexOptions.None, so the case-sensitivity and
            // whole-word flags do not apply. Every match's value and index are recorded.
            if ((searchOptions & PdfTextSearchOptions.RegExSearch) == PdfTextSearchOptions.RegExSearch)
            {
                var regularExpr = new Regex(pattern, RegexOptions.None);

                var match = regularExpr.Matches(source);

                for (int i = 0; i < match.Count; i++)
                {
                    matches.Add(match[i].Value);

                    matchIndexes.Add(match[i].Index);
                }

                return;
            }

            // Without CaseSensitiveSearch, both strings are lower-cased, so the recorded text is
            // the lower-cased pattern.
            if ((searchOptions & PdfTextSearchOptions.CaseSensitiveSearch) == 0)
            {
                source = source.ToLower();

                pattern = pattern.ToLower();
            }

            var num = source.IndexOf(pattern);

            var set = true;

            while (num != -1)
            {
                set = true;

                // Whole-word mode rejects a hit when the character before or after it is a letter
                // or digit; the start or end of the string counts as a boundary. For "cat" in
                // "cats cat", the hit at 0 fails and the hit at 5 passes.
                if ((searchOptions & PdfTextSearchOptions.WholeWordSearch) == PdfTextSearchOptions.WholeWordSearch)
                {
                    if (num > 0)
                    {
                        set = set && !char.IsLetterOrDigit(source[num - 1]);
                    }

                    if (num + pattern.Length < source.Length)
                    {
                        set = set && !char.IsLetterOrDigit(source[num + pattern.Length]);
                    }
                }

                if (set)
                {
                    matches.Add(pattern);

                    matchIndexes.Add(num);
                }

                // Searching resumes after the whole hit, so hits never overlap: "aa" in "aaa" is
                // found once, at 0.
                num = source.IndexOf(pattern, num + pattern.Length);
            }
        }
    }
}
