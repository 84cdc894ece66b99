/*
 * Converts an HTML template into a PDF, or into a TIFF image of its first page, using
 * HtmlAgilityPack with Fizzler selectors for parsing and the imported PDF flow-document library
 * for layout. Every public entry point calls one synchronized method. That method resets the
 * shared static document and font dictionary through Init, merges caller fonts, replaces tokens in
 * the raw HTML text, then loads the markup and requires a body element. Header, footer and body
 * are each turned into a flow table by ParseTable, which walks the children of every td with
 * ParseChild. ParseChild recurses down the tree carrying a dictionary of style lists and emits
 * text spans through ComputeSpan and images through ComputeImage. After layout every page is
 * resized to A4 and the result is written to the output stream.
 */
using Fizzler.Systems.HtmlAgilityPack;
using HtmlAgilityPack;
using NLog;
using NLog.Config;
using NLog.Targets;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Mivoza.Pdf;
using Mivoza.Pdf.FlowDocument;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.Rendering;
using Cyrinor.HtmlToPDF.Extension;

namespace Cyrinor.HtmlToPDF
{
    // Class Core.
    public class Core
    {
        #region CONTANT

        /// <summary>
        /// Key under which Init stores the embedded regular font stream in _fontStreams, and the
        /// font name ParseTable requests for the seed text of each cell.
        /// </summary>
        internal const string DEFAULT_FONT = "NotoSans-Regular";

        /// <summary>
        /// Key under which Init stores the embedded bold font stream in _fontStreams.
        /// </summary>
        internal const string DEFAULT_FONT_BOLD = "NotoSans-Bold";

        internal const string TOKEN_PAGE_CURRENT = "PAGE_CURRENT";

        internal const string TOKEN_PAGE_TOTAL = "PAGE_TOTAL";

        #endregion CONTANT

        #region ATTRIBUTE

        // PDF document.
        private static PdfFlowDocument _document = null;

        // PDF document paper dimension.
        private static PDFPaperDimension _paperDimenstion =
              new PDFPaperDimension(210, 596);

        // input font streams.
        private static Dictionary<string, Stream> _fontStreams = null;

        /// <summary>
        /// NLog logger for this class; it traces each token replacement and warns about skipped
        /// fonts and unusable image sources.
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        #endregion ATTRIBUTE

        #region PUBLIC_INTERFACE

        // Convert an html file to an image.
        // inStream: Input stream of the html file to be converted.
        // outStream: Output stream of the image.
        public static void ConvertToImage(
            Stream inStream,
            Stream outStream, Dictionary<string, string> tokenValues)
        {
            // A non-null image format makes _ConvertToPDF render only the first page as a TIFF at
            // 500 dpi instead of saving the PDF; no caller fonts are added.
            _ConvertToPDF(inStream, outStream, tokenValues, PdfPageImageFormat.Tiff, null);
        }

        // Convert an html file to an image.
        // inStream: Input stream of the html file to be converted.
        // outStream: Output stream of the image.
        public static void ConvertToImage(Stream inStream,
            Stream outStream,
            Dictionary<string, string> tokenValues, Dictionary<string, Stream> fontStreams)
        {
            // Caller fonts are merged into the built-in ones; a key that is already present, such
            // as either built-in font name, is skipped with a warning rather than replaced.
            _ConvertToPDF(inStream, outStream, tokenValues, PdfPageImageFormat.Tiff, fontStreams);
        }

        // Convert an html file to a PDf file.
        // inStream: Input stream of the html file to be converted.
        // outStream: Output stream of the PDF file.
        public static void ConvertToPDF(
            Stream inStream,
            Stream outStream, Dictionary<string, string> tokenValues)
        {
            // A null image format makes _ConvertToPDF save the whole laid-out document as a PDF.
            _ConvertToPDF(inStream, outStream, tokenValues, null, null);
        }

        // Convert an html file to a PDf file.
        // inStream: Input stream of the html file to be converted.
        // outStream: Output stream of the PDF file.
        public static void ConvertToPDF(Stream inStream,
            Stream outStream, Dictionary<string, string> tokenValues, Dictionary<string, Stream> fontStreams)
        {
            _ConvertToPDF(inStream, outStream, tokenValues, null, fontStreams);
        }

        #endregion PUBLIC_INTERFACE

        #region PRIVATE_METHOD

        // Create the table columns which make up the rows.
        private static PdfFlowTableContent CreateTableColumns(
            HtmlNode node)
        {
            // Starts at 1, so a table with no td at all still yields a one-column table; otherwise
            // it ends as the largest td count of any row, e.g. rows with 2 and 3 cells give 3
            // columns.
            int totalcolumns = 1;
            HtmlNode tableNode = node;

            if (tableNode == null)
            {
                string exception =
                    "There isn't any table in html node="
                    + node.InnerText;

                _logger.Error(exception);

                throw new ApplicationException(exception);
            }

            // QuerySelectorAll matches descendants, so rows of nested tables also count toward the
            // column total.
            foreach (HtmlNode row in tableNode.QuerySelectorAll("tr"))
            {
                // Only td elements that are direct children of the row count; th cells and
                // whitespace text nodes are ignored.
                int totalelements = row.ChildNodes.Where(
                    c => c.Name != "#text" && c.Name == "td").Count();

                if (totalelements > totalcolumns)
                {
                    totalcolumns = totalelements;
                }
            }

            return new PdfFlowTableContent(totalcolumns) { DefaultCell = null };
        }

        // Replace tokens in text.
        private static string ReplaceTokens(
            string text, Dictionary<string, string> tokenValues)
        {
            // Holds label keys that must be written out as empty text because the "?" placeholder
            // of their base token had no value.
            Dictionary<string, string> processedTokens = new Dictionary<string, string>();

            // order by descending key to avoid substitution of substring token
            foreach (var token in tokenValues.OrderByDescending(t => t.Key))
            {
                // Entries with a null key or value are skipped entirely, so their placeholders
                // stay in the text unchanged.
                if (token.Key != null && token.Value != null)
                {
                    // Builds the optional form of the token by inserting "?" before its last two
                    // characters, e.g. "{{CITY}}" becomes "{{CITY?}}"; a key shorter than two
                    // characters makes Substring throw ArgumentOutOfRangeException.
                    string tokenlabel =
                        token.Key.Substring(0, token.Key.Length - 2) +
                        "?" +
                        token.Key.Substring(token.Key.Length - 2, 2);

                    // When the plain key is present, all its occurrences are replaced; because of
                    // the else-if, the "?" form of the same key is not replaced in this iteration.
                    if (text.Contains(token.Key))
                    {
                        string value = token.Value;

                        // A label registered earlier by its base token is blanked instead of
                        // getting its own value; this only works if the label key comes later than
                        // its base key in the descending order.
                        if (processedTokens.ContainsKey(token.Key))
                        {
                            value = String.Empty;
                        }

                        text =
                            text.Replace(
                                token.Key,
                                value);

                        _logger.Trace(
                            "Replacing:" + token.Key + "[" + value + "]");
                    }
                    else if (text.Contains(tokenlabel))
                    {
                        // only ? is present, maybe no value was inserted. In this case no label is printed.

                        if (token.Value == null || token.Value == string.Empty)
                        {
                            // Derives the matching label key, e.g. "{{CITY}}" gives
                            // "{{CITY_LABEL}}".
                            string tokenKeyLabel =
                                token.Key.Substring(0, token.Key.Length - 2) +
                                "_LABEL" +
                                token.Key.Substring(token.Key.Length - 2, 2);

                            // FirstOrDefault on a dictionary yields a default pair with a null Key
                            // when nothing matches, hence the Key check; a label is only
                            // suppressed if the caller supplied one.
                            var testLabel = tokenValues.FirstOrDefault(t => t.Key == tokenKeyLabel);

                            if (testLabel.Key != null)
                            {
                                processedTokens.Add(tokenKeyLabel, string.Empty);

                                _logger.Trace(
                                "Add Empty Label:" + tokenKeyLabel);
                            }
                        }

                        // The "?" placeholder is replaced even by an empty value, so it never
                        // reaches the output.
                        text =
                            text.Replace(
                                tokenlabel,
                                token.Value);

                        _logger.Trace(
                            "Replacing:" + token.Key + "[" + token.Value + "]");
                    }
                    else
                    {
                        _logger.Trace(
                            "Replacing nothing of:" + token.Key + "[" + token.Value + "]");
                    }
                }
            }

            return text;
        }

        // Convert an html file to a PDf file.
        // inStream: Input stream of the html file to be converted.
        // outStream: Output stream of the PDF file.
        // tokenValues: Dictionary of Tokens and their values.
        [MethodImpl(MethodImplOptions.Synchronized)]
        private static void _ConvertToPDF(Stream inStream,
            Stream outStream, Dictionary<string, string> tokenValues,
            PdfPageImageFormat? imageFormat,
            Dictionary<string, Stream> fontStreams)
        {
            // MethodImplOptions.Synchronized on a static method locks on the Core type, so
            // conversions run one at a time; this is required because _document and _fontStreams
            // are static and Init rebuilds them on every call.
            _logger.Trace("BEGIN");

            // Both streams are required; tokenValues and fontStreams may be null and their steps
            // are then skipped.
            if (inStream == null || outStream == null)
            {
                throw new ApplicationException(
                    "input streams cannot be null");
            }

            // Init the processing.
            Init();

            // User fonts.
            if (fontStreams != null)
            {
                // This runs after Init because Init replaces _fontStreams; caller fonts are stored
                // by reference and last only until the next call.
                _logger.Trace("Adding User Fonts");

                foreach (var font in fontStreams)
                {
                    if (_fontStreams.ContainsKey(font.Key))
                    {
                        _logger.Warn("font already present in dictionary=" + font.Key);
                    }
                    else
                    {
                        _fontStreams.Add(font.Key, font.Value);
                    }
                }
            }

            // Is there a header and/or footer ?
            HtmlNode headernode = null;
            HtmlNode footernode = null;

            // Load html file.

            if ((inStream.Length > 0) && (inStream.Position != 0))
            {
                // Reading Length and Position requires a seekable input; rewinding ensures the
                // whole template is copied even if the caller left the stream at its end.
                inStream.Position = 0;
            }

            // Works on an in-memory copy so token replacement and parsing never touch the caller's
            // stream.
            MemoryStream htmlStream = new MemoryStream();

            inStream.CopyTo(htmlStream);

            if ((htmlStream.Length > 0) && (htmlStream.Position != 0))
            {
                htmlStream.Position = 0;
            }

            // Replace tokens.

            if (tokenValues != null)
            {
                string text = string.Empty;

                // Disposing the reader also closes htmlStream, which is why a fresh MemoryStream
                // is assigned below.
                using (StreamReader reader = new StreamReader(htmlStream))
                {
                    text = reader.ReadToEnd();
                }

                text = ReplaceTokens(text, tokenValues);

                using (MemoryStream memStream = new MemoryStream())
                {
                    StreamWriter writer = new StreamWriter(memStream);

                    writer.Write(text);
                    // Flush pushes the buffered characters into memStream; without it the copy
                    // below could miss text. The writer uses the StreamWriter default of UTF-8.
                    writer.Flush();

                    if ((memStream.Length > 0) && (memStream.Position != 0))
                    {
                        memStream.Position = 0;
                    }

                    // After CopyTo this stream is positioned at its end, which is why it is
                    // rewound before loading.
                    htmlStream = new MemoryStream();

                    memStream.CopyTo(htmlStream);
                }
            }

            HtmlDocument htmldocument = new HtmlDocument();

            if ((htmlStream.Length > 0) && (htmlStream.Position != 0))
            {
                htmlStream.Position = 0;
            }

            htmldocument.Load(htmlStream);

            htmldocument.OptionOutputAsXml = false;

            // QuerySelector returns the first matching descendant, or null when the template has
            // no body.
            HtmlNode body = htmldocument.DocumentNode.QuerySelector("body");

            if (body == null)
            {
                throw new ApplicationException(
                    "Body html tag not present, please format correctly the input html file template.");
            }

            // Takes the first header element anywhere inside the body; ParseTable wraps its
            // content in a table if it has no direct table child.
            headernode = body.QuerySelector("header");
            if (headernode != null)
            {
                PdfFlowTableContent headercontent = ParseTable(headernode);

                AddHeader(_document, headercontent);
            }

            // Same for the first footer element; AddFooter places it with no bottom margin.
            footernode = body.QuerySelector("footer");
            if (footernode != null)
            {
                PdfFlowTableContent footercontent = ParseTable(footernode);

                AddFooter(_document, footercontent);
            }

            // Header and footer are registered on the document before the first page is started
            // and the body content is added.
            _document.StartNewPage();

            // When the body has no direct table, CheckOrInsertTable moves every child except
            // header and footer into a new one, so they are not rendered twice.
            PdfFlowTableContent content = ParseTable(body);

            if (content != null)
            {
                _document.AddContent(content);
            }

            // Obtains the laid-out fixed document from the flow document; its pages are what get
            // saved or rendered.
            PdfFixedDocument dest = _document.GetFixedDocument();

            // Pages are laid out at the CUSTOM size set in Init and their dimensions are then
            // overwritten with the A4 pixel size.
            PDFPaperDimension pagesize = new PDFPaperDimension(PDFPaperDimension.A4_WIDTH_MM, PDFPaperDimension.A4_HEIGHT_MM);

            foreach (PdfPage page in dest.Pages)
            {
                page.Height = pagesize.PixelSize.Height;
                page.Width = pagesize.PixelSize.Width;
            }

            // Setting Position requires a seekable output stream; writing always starts at offset
            // 0.
            outStream.Position = 0;

            if (imageFormat == null)
            {
                dest.Save(outStream, true);
            }
            else
            {
                // Only the first page is rendered, even when the content spans several pages.
                PdfPageRenderer renderer = new PdfPageRenderer(dest.Pages[0]);

                PdfRendererSettings pdfRendererSettings = new PdfRendererSettings();

                pdfRendererSettings.FontSubstitution = null;
                // 500 dpi on both axes sets the resolution of the TIFF output.
                pdfRendererSettings.DpiX = pdfRendererSettings.DpiY = 500;

                renderer.ConvertPageToImage(outStream, (PdfPageImageFormat)imageFormat, pdfRendererSettings);
            }
        }

        // Add footer part to document.
        private static void AddFooter(
            PdfFlowDocument document,
            PdfFlowTableContent content)
        {
            // Replaces any main footer already set on the document.
            PdfFlowDocumentFooter mainfooter =
                new PdfFlowDocumentFooter();

            mainfooter.BottomMargin = 0;

            mainfooter.Content.Add(content);

            document.HeadersFooters.MainFooter = mainfooter;
        }

        // Add header part to document.
        private static void AddHeader(PdfFlowDocument document,
            PdfFlowTableContent content)
        {
            // Replaces any main header already set; it keeps a top margin of 24, while the footer
            // has no bottom margin.
            PdfFlowDocumentHeader mainheader = new PdfFlowDocumentHeader();

            mainheader.TopMargin = 24;

            mainheader.Content.Add(content);

            document.HeadersFooters.MainHeader = mainheader;
        }

        // Check if the content node has a table child, if not it inserts it.
        private static HtmlNode CheckOrInsertTable(HtmlNode content)
        {
            // Only direct children are checked, so a table nested deeper inside a wrapper element
            // still causes a new table to be inserted.
            HtmlNode contentTable =
                content.ChildNodes.FirstOrDefault(a => a.Name == "table");

            if (contentTable == null)
            {
                // The wrapper table has one row and one cell, which receives all the moved
                // content.
                contentTable = HtmlNode.CreateNode("<table><tr><td></td></tr></table>");

                HtmlNode td = contentTable.QuerySelector("td");

                // Taking an array snapshot is required because MoveChild removes each node from
                // content.ChildNodes, which would otherwise change the collection during the loop.
                // Text nodes are included.
                HtmlNode[] nodes =
                    content.ChildNodes.Where(a => a.Name != "header" && a.Name != "footer").ToArray();

                for (int n = 0; n < nodes.Count(); n++)
                {
                    td.MoveChild(nodes[n]);
                }

                // The wrapper is appended as the last child and returned, so ParseTable always
                // gets a table node.
                content.ChildNodes.Add(contentTable);
            }

            return contentTable;
        }

        // Parse single css style.
        private static void ParseStyles(Dictionary<string, List<string>> styles,
            Dictionary<string, List<string>> styleAttributes)
        {
            // Appends each recognised CSS property's values to the list with the same key;
            // ParseChild uses the last entry, so later additions win. Unrecognised properties are
            // ignored, and styles.First throws if a target key is missing.
            var color = styleAttributes.FirstOrDefault(s => s.Key == "color");
            if (color.Key != null)
            {
                styles.First(s => s.Key == "color").Value.AddRange(color.Value);
            }

            var fontfamily = styleAttributes.FirstOrDefault(s => s.Key == "font-family");
            if (fontfamily.Key != null)
            {
                styles.First(s => s.Key == "font-family").Value.AddRange(fontfamily.Value);
            }

            var fontsize = styleAttributes.FirstOrDefault(s => s.Key == "font-size");
            if (fontsize.Key != null)
            {
                styles.First(s => s.Key == "font-size").Value.AddRange(fontsize.Value);
            }

            var fontweight = styleAttributes.FirstOrDefault(s => s.Key == "font-weight");
            if (fontweight.Key != null)
            {
                styles.First(s => s.Key == "font-weight").Value.AddRange(fontweight.Value);
            }

            var textAlign = styleAttributes.FirstOrDefault(s => s.Key == "text-align");
            if (textAlign.Key != null)
            {
                styles.First(s => s.Key == "text-align").Value.AddRange(textAlign.Value);
            }

            var floatParam = styleAttributes.FirstOrDefault(s => s.Key == "float");
            if (floatParam.Key != null)
            {
                // CSS float is stored under "align", which ParseChild reads before "text-align",
                // so text-align takes precedence when both are set.
                styles.First(s => s.Key == "align").Value.AddRange(floatParam.Value);
            }

            var decoration = styleAttributes.FirstOrDefault(s => s.Key == "text-decoration");
            if (decoration.Key != null)
            {
                styles.First(s => s.Key == "text-decoration").Value.AddRange(decoration.Value);
            }

            var width = styleAttributes.FirstOrDefault(s => s.Key == "width");
            if (width.Key != null)
            {
                styles.First(s => s.Key == "width").Value.AddRange(width.Value);
            }

            var height = styleAttributes.FirstOrDefault(s => s.Key == "height");
            if (height.Key != null)
            {
                styles.First(s => s.Key == "height").Value.AddRange(height.Value);
            }

            var border = styleAttributes.FirstOrDefault(s => s.Key == "border");
            if (border.Key != null)
            {
                styles.First(s => s.Key == "border").Value.AddRange(border.Value);
            }

            var borderColor = styleAttributes.FirstOrDefault(s => s.Key == "border-color");
            if (borderColor.Key != null)
            {
                styles.First(s => s.Key == "border-color").Value.AddRange(borderColor.Value);
            }
        }

        // Parse html attributes.
        private static void ParseAttribute(Dictionary<string, List<string>> styles, HtmlAttributeCollection attributes)
        {
            // Runs after ParseStyles, so for the same property an HTML attribute overrides the
            // inline style, e.g. color="red" with style="color:blue" resolves to red.
            var color = attributes.FirstOrDefault(a => a.Name == "color");
            if (color != null)
            {
                styles.First(s => s.Key == "color").Value.Add(color.Value);
            }

            var alt = attributes.FirstOrDefault(a => a.Name == "alt");
            if (alt != null)
            {
                styles.First(s => s.Key == "alt").Value.Add(alt.Value);
            }

            var height = attributes.FirstOrDefault(s => s.Name == "height");
            if (height != null)
            {
                // Stripping "px" is written back to the node's own attribute, e.g. "120px" becomes
                // "120", so the later int parsing can succeed.
                height.Value = height.Value.Replace("px", String.Empty);

                styles.First(s => s.Key == "height").Value.Add(height.Value);
            }

            var width = attributes.FirstOrDefault(s => s.Name == "width");
            if (width != null)
            {
                width.Value = width.Value.Replace("px", String.Empty);

                styles.First(s => s.Key == "width").Value.Add(width.Value);
            }

            var src = attributes.FirstOrDefault(s => s.Name == "src");
            if (src != null)
            {
                styles.First(s => s.Key == "src").Value.Add(src.Value);
            }

            var fontsize = attributes.FirstOrDefault(a => a.Name == "size");
            if (fontsize != null)
            {
                // The size attribute feeds font-size and align feeds text-align, mirroring their
                // CSS meaning.
                styles.First(s => s.Key == "font-size").Value.Add(fontsize.Value);
            }

            var align = attributes.FirstOrDefault(a => a.Name == "align");
            if (align != null)
            {
                styles.First(s => s.Key == "text-align").Value.Add(align.Value);
            }
        }

        // Parse single html node.
        private static Dictionary<string, List<string>> ParseChild(HtmlNode child, Dictionary<string, List<string>> styles, PdfFlowTableCompositeCell compositionCell = null, PdfFormattedContent pdfParagraph = null)
        {
            // make copy of current styles.
            Dictionary<string, List<string>> newstyles =
                Utils.CreateDeepCopy(styles);

            // styles is changed in place by ParseStyles, ParseAttribute and the tag cases below,
            // while newstyles was copied before any of that. Returning newstyles lets each
            // caller's "styles = ParseChild(...)" drop this element's additions, so, as long as
            // the copy's lists are independent, a style reaches only this element's subtree: after
            // <b>x</b>y, y is not bold.
            ParseStyles(styles, child.Style());
            ParseAttribute(styles, child.Attributes);

            // HTML entities are decoded before the text is emitted, e.g. "&amp;" becomes "&".
            string text = WebUtility.HtmlDecode(child.InnerText);

            // retrieve computed style and/or attributes.
            string compiled_color = null;
            string compiled_font = null;
            string compiled_size = null;
            string compiled_weight = null;
            string compiled_align = null;
            string compiled_alt = null;
            string compiled_width = null;
            string compiled_height = null;
            string compiled_src = null;
            string compiled_decoration = null;
            string compiled_style = null;

            // Each compiled value is the last entry in its list, the most recently pushed and so
            // the innermost one. All of them are taken before the switch, so defaults pushed there
            // (bold, underline, italic, heading size) apply only to the children.
            var element = styles.First(f => f.Key == "color");
            if (element.Value.Count() != 0)
            {
                element = styles.FirstOrDefault(f => f.Key == "color");
                compiled_color = element.Value.ToArray().Last();
            }

            element = styles.First(f => f.Key == "font-family");
            if (element.Value.Count() != 0)
            {
                element = styles.FirstOrDefault(f => f.Key == "font-family");
                compiled_font = element.Value.ToArray().Last();
            }

            element = styles.First(f => f.Key == "font-size");
            if (element.Value.Count() != 0)
            {
                element = styles.FirstOrDefault(f => f.Key == "font-size");
                compiled_size = element.Value.ToArray().Last();
            }

            element = styles.First(f => f.Key == "font-weight");
            if (element.Value.Count() != 0)
            {
                element = styles.FirstOrDefault(f => f.Key == "font-weight");
                compiled_weight = element.Value.ToArray().Last();
            }

            element = styles.First(f => f.Key == "align");
            if (element.Value.Count() != 0)
            {
                element = styles.FirstOrDefault(f => f.Key == "align");
                compiled_align = element.Value.ToArray().Last();
            }

            // text-align is read after align and overwrites it, e.g. float:right plus
            // text-align:center gives "center".
            element = styles.First(f => f.Key == "text-align");
            if (element.Value.Count() != 0)
            {
                element = styles.FirstOrDefault(f => f.Key == "text-align");
                compiled_align = element.Value.ToArray().Last();
            }

            element = styles.First(f => f.Key == "alt");
            if (element.Value.Count() != 0)
            {
                element = styles.FirstOrDefault(f => f.Key == "alt");
                compiled_alt = element.Value.ToArray().Last();
            }

            element = styles.First(f => f.Key == "width");
            if (element.Value.Count() != 0)
            {
                element = styles.FirstOrDefault(f => f.Key == "width");
                compiled_width = element.Value.ToArray().Last();
            }

            element = styles.First(f => f.Key == "height");
            if (element.Value.Count() != 0)
            {
                element = styles.FirstOrDefault(f => f.Key == "height");
                compiled_height = element.Value.ToArray().Last();
            }

            element = styles.First(f => f.Key == "src");
            if (element.Value.Count() != 0)
            {
                element = styles.FirstOrDefault(f => f.Key == "src");
                compiled_src = element.Value.ToArray().Last();
            }

            element = styles.First(f => f.Key == "text-decoration");
            if (element.Value.Count() != 0)
            {
                element = styles.FirstOrDefault(f => f.Key == "text-decoration");
                compiled_decoration = element.Value.ToArray().Last();
            }

            element = styles.First(f => f.Key == "font-style");
            if (element.Value.Count() != 0)
            {
                element = styles.FirstOrDefault(f => f.Key == "font-style");
                compiled_style = element.Value.ToArray().Last();
            }

            element = styles.First(f => f.Key == "border");
            if (element.Value.Count() != 0)
            {
                element = styles.FirstOrDefault(f => f.Key == "border");
                element.Value.ToArray().Last();
            }

            element = styles.First(f => f.Key == "border-color");
            if (element.Value.Count() != 0)
            {
                element = styles.FirstOrDefault(f => f.Key == "border-color");
                element.Value.ToArray().Last();
            }

            // Chooses output by tag; unknown tags fall to the default case, which only recurses.
            switch (child.Name)
            {
                case "#text":
                    // Text nodes normally have no children; if one does, nothing is emitted for
                    // it.
                    if (child.HasChildNodes)
                    {
                        return newstyles;
                    }

                    // Line breaks and tabs are removed, not turned into spaces, so "a\nb" becomes
                    // "ab"; markup line breaks come only from br, p and div.
                    text = text.Replace("\r", string.Empty);
                    text = text.Replace("\n", string.Empty);
                    text = text.Replace("\t", string.Empty);

                    // no text no spans.
                    if (text.Trim().Length == 0)
                    {
                        return newstyles;
                    }

                    // The span is appended to the last paragraph of the cell's content.
                    ComputeSpan(pdfParagraph, text, compiled_color, compiled_font, compiled_size, compiled_weight, compiled_decoration, compiled_style, compiled_align);

                    break;

                case "u":

                    // Underline is pushed only for the children, since the compiled values above
                    // were already taken.
                    element = styles.First(s => s.Key == "text-decoration");
                    element.Value.Add("underline");

                    for (int i = 0; i < child.ChildNodes.Count(); i++)
                    {
                        styles = ParseChild(child.ChildNodes[i], styles, compositionCell, pdfParagraph);
                    }

                    break;

                case "br":
                case "p":

                    // br and p both emit a line-break span before their children; p adds no break
                    // after them.
                    ComputeSpan(pdfParagraph, "\r\n", compiled_color, compiled_font, compiled_size, compiled_weight, compiled_decoration, compiled_style, compiled_align);

                    for (int i = 0; i < child.ChildNodes.Count(); i++)
                    {
                        styles = ParseChild(child.ChildNodes[i], styles, compositionCell, pdfParagraph);
                    }
                    break;

                case "img":

                    // Images go into the composition cell rather than the paragraph; ParseTable
                    // adds the cell's text content after all children, so images precede the text
                    // in the cell.
                    ComputeImage(compositionCell, compiled_src, compiled_align, compiled_alt, compiled_width, compiled_height);

                    break;

                case "span":

                    for (int i = 0; i < child.ChildNodes.Count(); i++)
                    {
                        styles = ParseChild(child.ChildNodes[i], styles, compositionCell, pdfParagraph);
                    }

                    break;

                case "strong":
                case "b":
                    element = styles.First(s => s.Key == "font-weight");
                    element.Value.Add("bold");

                    for (int i = 0; i < child.ChildNodes.Count(); i++)
                    {
                        styles = ParseChild(child.ChildNodes[i], styles, compositionCell, pdfParagraph);
                    }
                    break;

                case "h1":
                case "h2":
                case "h3":
                case "h4":
                case "h5":
                case "h6":

                    // Heading size is 32 divided by the level with integer division: h1 gives 32,
                    // h2 16, h3 10, h4 8, h5 6, h6 5.
                    int fontsizeheader = 32 / int.Parse(child.Name.Substring(1));

                    element = styles.First(s => s.Key == "font-size");
                    element.Value.Add(fontsizeheader.ToString());

                    for (int i = 0; i < child.ChildNodes.Count(); i++)
                    {
                        styles = ParseChild(child.ChildNodes[i], styles, compositionCell, pdfParagraph);
                    }

                    break;

                case "li":

                    // Bullet marker drawn as a ZapfDingbats text block at size 10.
                    PdfFormattedTextBlock bullet =
                        new PdfFormattedTextBlock("l ", new PdfStandardFont(PdfStandardFontFace.ZapfDingbats, 10));

                    PdfFormattedParagraph listItem =
                        new PdfFormattedParagraph();

                    // Each list item gets 3 units of spacing before it and is indented by 10.
                    listItem.SpacingBefore = 3;
                    listItem.Bullet = bullet;
                    listItem.LeftIndentation = 10;

                    for (int i = 0; i < child.ChildNodes.Count(); i++)
                    {
                        // The bullet paragraph becomes Paragraphs.Last(), so spans emitted by the
                        // children land inside the list item.
                        pdfParagraph.Paragraphs.Add(listItem);

                        styles = ParseChild(child.ChildNodes[i], styles, compositionCell, pdfParagraph);
                    }

                    // An empty paragraph closes the item, so text from following siblings does not
                    // join the bullet line.
                    listItem = new PdfFormattedParagraph(string.Empty);

                    pdfParagraph.Paragraphs.Add(listItem);

                    break;

                case "div":

                    // Because ComputeSpan writes into the last paragraph, the children's text
                    // joins this opening paragraph, and the closing one receives whatever follows
                    // the div.
                    pdfParagraph.Paragraphs.Add(new PdfFormattedParagraph("\r\n"));

                    for (int i = 0; i < child.ChildNodes.Count(); i++)
                    {
                        styles = ParseChild(child.ChildNodes[i], styles, compositionCell, pdfParagraph);
                    }

                    pdfParagraph.Paragraphs.Add(new PdfFormattedParagraph("\r\n"));

                    break;

                case "i":
                    // Italic is pushed under "font-style" for the children only.
                    element = styles.First(s => s.Key == "font-style");
                    element.Value.Add("italic");

                    for (int i = 0; i < child.ChildNodes.Count(); i++)
                    {
                        styles = ParseChild(child.ChildNodes[i], styles, compositionCell, pdfParagraph);
                    }

                    break;

                default:

                    // Other tags, including nested table, tr and a, are treated as transparent:
                    // only their styles and attributes apply, and their text flows into the same
                    // paragraph.
                    for (int i = 0; i < child.ChildNodes.Count(); i++)
                    {
                        styles = ParseChild(child.ChildNodes[i], styles, compositionCell, pdfParagraph);
                    }

                    break;
            }

            // Returns the pre-element snapshot described above, never the mutated styles.
            return newstyles;
        }

        // Parse html table to PDF table.
        private static PdfFlowTableContent ParseTable(HtmlNode tableHtml)
        {
            // Ensures a table node exists, wrapping loose content if needed.
            HtmlNode contentTable = CheckOrInsertTable(tableHtml);

            PdfFlowTableContent tableContent =
                CreateTableColumns(contentTable);

            List<PdfFlowTableRow> tableRows =
                new List<PdfFlowTableRow>();

            // Descendant selector, so rows of nested tables are also turned into rows of this
            // table.
            foreach (HtmlNode row in contentTable.QuerySelectorAll("tr"))
            {
                PdfFlowTableRow tableRow =
                    new PdfFlowTableRow();

                List<PdfFlowTableCell> tableCells =
                    new List<PdfFlowTableCell>();

                HtmlNode[] cells =
                    row.ChildNodes.Where(
                        t => t.Name != "#text" && t.Name == "td").ToArray();

                for (int n = 0; n < cells.Count(); n++)
                {
                    // Column widths are given as absolute values, not relative to the table width.
                    tableContent.Columns[n].WidthIsRelativeToTable = false;

                    // By default each cell gets an equal share of the usable page width with
                    // integer division, e.g. 190 across 3 cells gives 63.
                    int defaultwidth =
                        _paperDimenstion.WidthInMmWithBorders / cells.Count();

                    HtmlAttribute widthAttrubute = cells[n].Attributes.FirstOrDefault(
                        s => s.Name == "width");

                    if (widthAttrubute != null)
                    {
                        // A width attribute is taken as millimetres; if it is not a plain integer,
                        // e.g. "40px" or "30%", TryParse sets defaultwidth to 0.
                        int.TryParse(widthAttrubute.Value, out defaultwidth);
                    }

                    // Widths are set per row, so the last row that reaches a column index decides
                    // that column's width.
                    tableContent.Columns[n].Width =
                        PDFPaperDimension.MMtoPDFpixel(defaultwidth);

                    PdfFlowTableCompositeCell compositionCell = new PdfFlowTableCompositeCell();

                    PdfFormattedContent paragraph =
                        new PdfFormattedContent();

                    PdfFormattedTextBlock text =
                        new PdfFormattedTextBlock(String.Empty);

                    // The seed text block uses the default font at size 12 and holds no text.
                    text.Font = Utils.FontKnow(DEFAULT_FONT, 12, _fontStreams, false);

                    // Seeding gives Paragraphs an entry, so the Paragraphs.Last() calls in
                    // ComputeSpan have a target before any list item or div adds one.
                    paragraph.Paragraphs.Add(text);

                    // A fresh style set for each cell keeps styles from leaking between cells;
                    // every key must exist because ParseStyles, ParseAttribute and ParseChild look
                    // them up with First, which throws on a missing key.
                    Dictionary<string, List<string>> styles = new Dictionary<string, List<string>>();

                    styles.Add("color", new List<string>());

                    styles.Add("font-family", new List<string>());
                    styles.Add("font-size", new List<string>());
                    styles.Add("font-weight", new List<string>());
                    styles.Add("font-style", new List<string>());

                    styles.Add("text-align", new List<string>());
                    styles.Add("text-decoration", new List<string>());

                    styles.Add("align", new List<string>());
                    styles.Add("width", new List<string>());
                    styles.Add("height", new List<string>());
                    styles.Add("src", new List<string>());
                    styles.Add("alt", new List<string>());

                    styles.Add("border", new List<string>());
                    styles.Add("border-color", new List<string>());

                    for (int i = 0; i < cells[n].ChildNodes.Count(); i++)
                    {
                        // Reassigning from ParseChild drops each child's style additions before
                        // the next sibling is parsed.
                        styles = ParseChild(cells[n].ChildNodes[i], styles, compositionCell, paragraph);
                    }

                    // The text is wrapped and added after the loop, so images added during parsing
                    // come first in the cell.
                    PdfFlowTextContent tableCellContent = new PdfFlowTextContent(paragraph);

                    compositionCell.Content.Add(tableCellContent);

                    tableCells.Add(compositionCell);
                }

                foreach (PdfFlowTableCell tablecell in tableCells)
                {
                    tableRow.Cells.Add(tablecell);
                }

                tableRows.Add(tableRow);
            }

            foreach (PdfFlowTableRow row in tableRows)
            {
                tableContent.Rows.Add(row);
            }

            return tableContent;
        }

        // Not yet implemented.
        private static List<PdfFlowTableRow> Body(
            HtmlNode header)
        {
            return new List<PdfFlowTableRow>();
        }

        // Not yet implemented.
        private static List<PdfFlowTableRow> Footer(
            HtmlNode header)
        {
            return new List<PdfFlowTableRow>();
        }

        // initilize internal PDF objects.
        private static void Init()
        {
            // Runs at the start of every conversion and rebuilds the document, metadata and font
            // dictionary from scratch.
            _logger.Trace("Init");

            // The initial page size comes from the CUSTOM constants with zero top and bottom
            // margins; pages are resized to A4 after layout.
            PDFPaperDimension paperDimension = new PDFPaperDimension(PDFPaperDimension.CUSTOM_WIDTH_MM, PDFPaperDimension.CUSTOM_HEIGHT_MM);

            _document = new PdfFlowDocument(new PdfFlowDocumentDefaults()
            {
                PageDefaults = {Margins = {Top = 0, Bottom = 0}, Height = paperDimension.PixelSize.Height, Width = paperDimension.PixelSize.Width}
            });

            PdfIccColorSpace iccColorSpace = new PdfIccColorSpace();

            // Loads the ICC profile from an embedded resource; if the resource name is not found
            // the stream is null and CopyTo throws NullReferenceException.
            Stream istream =
                Assembly.GetExecutingAssembly().
                GetManifestResourceStream(
                    "Cyrinor.HtmlToPDF.resources.icc.rgb.icc");

            MemoryStream memStream = new MemoryStream();

            istream.CopyTo(memStream);

            iccColorSpace.IccProfile = memStream.ToArray();

            PdfOutputIntent outputIntent = new PdfOutputIntent();

            // Declares a PDF/A-1 output intent whose destination profile is the embedded sRGB ICC
            // profile.
            outputIntent.Type = PdfOutputIntentType.GtsPdfA1;

            outputIntent.Info = "sRGB IEC61966-2.1";
            outputIntent.OutputConditionIdentifier = "Custom";
            outputIntent.DestinationOutputProfile = iccColorSpace;

            _document.OutputIntents = new PdfOutputIntentCollection();

            _document.OutputIntents.Add(outputIntent);

            _document.DocumentInformation = new PdfDocumentInformation();

            _document.DocumentInformation.Author = "Jane Example";
            _document.DocumentInformation.Title = "Cyrinor SpA";
            _document.DocumentInformation.Creator = "Cyrinor.HtmlToPDF";
            _document.DocumentInformation.Producer = "Cyrinor SpA";

            _document.DocumentInformation.Keywords = "";
            _document.DocumentInformation.Subject = "";

            // The document language follows the current UI culture of the calling thread, e.g.
            // "it-IT".
            _document.Language = CultureInfo.CurrentUICulture.Name;

            _document.ViewerPreferences = new PdfViewerPreferences();

            _document.ViewerPreferences.DisplayDocumentTitle = true;

            _document.MarkInformation = new PdfMarkInformation();

            // Marks the PDF as tagged and gives it a structure tree rooted at a "Document"
            // element.
            _document.MarkInformation.IsTaggedPdf = true;

            _document.StructureTree = new PdfStructureTree();

            PdfStructureElement el =
                new PdfStructureElement("Document");

            el.Title = "Cyrinor.HtmlToPDF";

            _document.StructureTree.StructureElements = el;

            // Add font to dictionary.
            _fontStreams = new Dictionary<string, Stream>();

            // The resource name is built from the assembly name, so renaming the assembly changes
            // the lookup; the font bytes are copied into memory streams.
            Stream fontStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(
                    Assembly.GetExecutingAssembly().GetName().Name + ".resources.fonts.NotoSans-Regular.ttf");

            memStream = new MemoryStream();

            fontStream.CopyTo(memStream);

            // Stored under DEFAULT_FONT, which is why a caller font with the same name is rejected
            // in _ConvertToPDF.
            _fontStreams.Add(Core.DEFAULT_FONT,
                memStream);

            fontStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(
                    Assembly.GetExecutingAssembly().GetName().Name + ".resources.fonts.NotoSans-Bold.ttf");

            memStream = new MemoryStream();

            fontStream.CopyTo(memStream);

            _fontStreams.Add(Core.DEFAULT_FONT_BOLD,
                memStream);
        }

        // Compose a text span for the PDF paragraph.
        private static void ComputeSpan(PdfFormattedContent content, string text, string color, string font, string font_size, string font_weight, string decoration, string style, string align)
        {
            // Builds one text block from the compiled style values; any value not set anywhere up
            // the tree arrives as null.
            PdfFormattedTextBlock textblock = new PdfFormattedTextBlock();

            textblock.Text = text;

            textblock.TextColor(color);
            textblock.Font(font, font_size, font_weight, decoration, style, _fontStreams);

            // The content must already hold at least one paragraph, otherwise Last() throws
            // InvalidOperationException.
            content.Paragraphs.Last().Blocks.Add(textblock);

            // Alignment applies to the whole paragraph, so the last span added decides it.
            content.Paragraphs.Last().HorizontalAlign(align);
        }

        // Compose an image for the PDF cell.
        private static void ComputeImage(PdfFlowTableCompositeCell compositionCell, string src, string align, string alt, string width, string height)
        {
            // A percentage such as "50%" fails these parses and leaves 0 here; it is handled after
            // the image is loaded.
            int heightMM = 0;
            int widthMM = 0;

            if (width != null)
            {
                int.TryParse(width, out widthMM);
            }

            if (height != null)
            {
                int.TryParse(height, out heightMM);
            }

            string imageFormat = "png";

            // An image with no src emits nothing.
            if (src == null || src.Length == 0)
            {
                return;
            }

            byte[] imageData = null;

            if (src.StartsWith("data:image"))
            {
                // For "data:image/png;base64,<data>", parts[1] is the encoded payload after the
                // comma.
                string[] parts = src.Split(','); // data:image/png;base64

                // Regex groups for that example: group 3 is "image/png", which yields the format
                // "png", and group 4 is "base64".
                Regex regex = new Regex(@"(([\w-]+)\s*:\s*)([^;]+)\s*;\s*([^,]+)");

                Match match = regex.Match(src);

                if (match.Success)
                {
                    imageFormat = match.Groups[3].Value.Split('/')[1];

                    if (match.Groups[4].Value.ToLowerInvariant() == "base64")
                    {
                        imageData = Convert.FromBase64String(parts[1]);
                    }
                }
            }
            else if (src.StartsWith("blob:"))
            {
                // blob: sources are skipped without output.
                return;
            }
            else
            {
                // The source has the url shape, download image and try to transform.
                Uri imageUri;

                // Only absolute http or https URLs are fetched; anything else is logged and
                // skipped.
                if (!Uri.TryCreate(src, UriKind.Absolute, out imageUri) ||
                    (imageUri.Scheme != Uri.UriSchemeHttp && imageUri.Scheme != Uri.UriSchemeHttps))
                {
                    _logger.Warn("image source is not an http or https url=" + src);

                    return;
                }

                using (WebClient client = new WebClient()) // WebClient class inherits IDisposable
                {
                    // The download is synchronous, and network errors propagate out of the
                    // conversion as WebException.
                    imageData = client.DownloadData(imageUri);
                }

                // An empty format sends downloaded data to the default case, which uses
                // PdfImage.Load.
                imageFormat = string.Empty;
            }

            // Different Image types.
            PdfImage image = null;

            // Chooses the image class from the data-URI subtype.
            switch (imageFormat)
            {
                case "png":
                    image = new PdfPngImage(new MemoryStream(imageData));
                    break;

                case "jpg":
                case "jpeg":
                    image = new PdfJpegImage(new MemoryStream(imageData));
                    break;

                case ".bmp":
                    image = new PdfBmpImage(new MemoryStream(imageData));
                    break;

                case "raw":
                    image = new PdfRawImage(new MemoryStream(imageData));
                    break;

                case "tif":
                case "tiff":
                    image = new PdfTiffImage(new MemoryStream(imageData));
                    break;

                case "gif":
                    image = new PdfGifImage(new MemoryStream(imageData));
                    break;

                default:
                    // Used for downloaded images and for any subtype not listed above.
                    image = PdfImage.Load(new MemoryStream(imageData));
                    break;
            }

            // Percentages scale the image's own width, e.g. "50%" on a 400-wide image gives 200.
            if (width != null && width.Contains("%"))
            {
                int.TryParse(width.Replace("%", string.Empty), out widthMM);

                if (widthMM != 0)
                {
                    image.Width = (int)((image.Width / 100.0) * widthMM);
                }
            }

            if (height != null && height.Contains("%"))
            {
                int.TryParse(height.Replace("%", string.Empty), out heightMM);

                if (heightMM != 0)
                {
                    image.Height = (int)((image.Height / 100.0) * heightMM);
                }
            }

            // Source of image.
            PdfFlowImageContent imageContent = new PdfFlowImageContent(image);

            // The same align value is used for both the horizontal and the vertical alignment.
            imageContent.HorizontalAlign(align);
            imageContent.VerticalAlign(align);

            imageContent.ImageWidthMm(widthMM);
            imageContent.ImageHeightMm(heightMM);

            compositionCell.Content.Add(imageContent);
        }

        #endregion PRIVATE_METHOD

        #region UTILITY

        /// <summary>
        /// Writes the string with the StreamWriter default of UTF-8 and returns the stream rewound
        /// to 0 for reading; the writer is flushed but not disposed, since disposing it would also
        /// close the returned stream.
        /// </summary>
        public static Stream GenerateStreamFromString(string s)
        {
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);

            writer.Write(s);
            writer.Flush();

            stream.Position = 0;

            return stream;
        }

        #endregion UTILITY
    }
}
