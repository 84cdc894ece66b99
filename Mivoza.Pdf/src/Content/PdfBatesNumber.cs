/*
 * Adds, reads and strips Bates numbers on PDF pages. Writing draws the provider's text inside an
 * /Artifact marked-content span whose properties carry /Subtype /BatesN and the text in /Contents.
 * It then records a /PieceInfo entry tagged /Private /BatesN that holds the provider's XML.
 * Reading and removing both run BatesNumberParser over the page's content streams: reading
 * collects the numbers found, while removing rewrites the streams without the marked spans and
 * then clears the matching /PieceInfo entries on the page and, recursively, on its form XObjects.
 * PdfBatesNumberAppearance supplies the font, brush, position and alignment of the drawn text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;
namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Manager for Bates number operations.
    /// </summary>
    public class PdfBatesNumber
    {
        /// <summary>
        /// All members of this class are static, and the internal constructor keeps code outside
        /// the assembly from creating instances.
        /// </summary>
        internal PdfBatesNumber()
        {
        }

        /// <summary>
        /// Writes the Bates Number to each page of target document
        /// </summary>
        public static void WriteBatesNumber(PdfFixedDocument document, PdfBatesNumberProvider batesNumberProvider, PdfBatesNumberAppearance batesNumberAppearance)
        {
            // The provider and appearance are checked per page by the page overload, so a document
            // with zero pages returns without checking them.
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }
            // Each page gets its own number because the page overload asks the provider using that
            // page's position in document.Pages.
            for (int i = 0; i < document.Pages.Count; i++)
            {
                WriteBatesNumber(document.Pages[i], batesNumberProvider, batesNumberAppearance);
            }
        }
        /// <summary>
        /// Writes the Bates Number to the target page
        /// </summary>
        public static void WriteBatesNumber(PdfPage page, PdfBatesNumberProvider batesNumberProvider, PdfBatesNumberAppearance batesNumberAppearance)
        {
            if (page == null)
            {
                throw new ArgumentNullException("document");
            }
            if (batesNumberProvider == null)
            {
                throw new ArgumentNullException("batesNumberProvider");
            }
            if (batesNumberAppearance == null)
            {
                throw new ArgumentNullException("batesNumberAppearance");
            }

            // These marked-content properties are what BatesNumberParser recognises when reading
            // or removing; /Contents is added once the text is known.
            PdfCosDictionary properties = new PdfCosDictionary();
            properties[PdfNames.Type] = PdfNames.Pagination;
            properties[PdfNames.Subtype] = PdfNames.BatesN;
            // The provider's settings, serialized as XML, end up in /DocSettings of the PieceInfo
            // entry written below.
            string dialog = batesNumberProvider.ToBatesXml();
            // The index stays -1 when the page belongs to no document, and the provider receives
            // that -1 as is.
            int index = -1;
            if (page.Document != null)
            {
                index = page.Document.Pages.IndexOf(page);
            }
            string batesNumberText = batesNumberProvider.GetBatesNumber(index);
            PdfStringAppearanceOptions format = new PdfStringAppearanceOptions(batesNumberAppearance.Font, null, batesNumberAppearance.Brush);
            PdfStringLayoutOptions layout = new PdfStringLayoutOptions();
            layout.X = batesNumberAppearance.Location.X;
            layout.Y = batesNumberAppearance.Location.Y;
            layout.HorizontalAlign = batesNumberAppearance.HorizontalAlign;
            layout.VerticalAlign = batesNumberAppearance.VerticalAlign;
            // The same text goes into the span's /Contents, so the number is stored with the
            // marked content as well as drawn.
            properties[PdfNames.Contents] = new PdfCosString(batesNumberText);
            // Begin, draw and end must stay in this order: the string has to be inside the
            // /Artifact span for the remove pass to drop it along with the span.
            page.Graphics.BeginMarkedContent("/Artifact", properties);
            page.Graphics.DrawString(batesNumberText, format, layout);
            page.Graphics.EndMarkedContent();

            // A /PieceInfo that is missing or not a dictionary is replaced with a new empty one.
            PdfCosDictionary pieceInfo = page.CosDictionary[PdfNames.PieceInfo] as PdfCosDictionary;
            if (pieceInfo == null)
            {
                pieceInfo = new PdfCosDictionary();
                page.CosDictionary[PdfNames.PieceInfo] = pieceInfo;
            }
            PdfCosDictionary newObjectDictionary = new PdfCosDictionary();
            // The key is fixed, so writing twice on one page replaces the earlier entry while the
            // page content gains a second drawn number.
            pieceInfo["/MIVOZA.PDF:BatesNumber"] = newObjectDictionary;
            newObjectDictionary["/LastModified"] = new PdfCosString(PdfValueConverter.FormatDate(DateTime.Now));
            // /Private /BatesN is the marker RemoveBatesNumberPieceInfo matches; /LastModified
            // above uses the local clock.
            newObjectDictionary["/Private"] = new PdfCosName("/BatesN");
            newObjectDictionary["/DocSettings"] = new PdfCosString(dialog);

        }
        /// <summary>
        /// Reads the Bates Number of the target page.
        /// </summary>
        /// <returns>The string value of the Bates Number of the target page.</returns>
        public static string ReadBatesNumber(PdfPage page)
        {
            // Stays empty when /Contents is not an array, for instance a single stream, or when no
            // number is found.
            string hiBatesNumber = "";
            PdfCosArray contentArray = page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            if (contentArray != null)
            {
                // One parser is shared across all streams, so a span opened in one stream and
                // closed in a later one is still seen; HandleEndParsing runs only after the last
                // stream.
                BatesNumberParser hMain = new BatesNumberParser(page, null);
                hMain.Context = page.ContentStreamContainer;
                for (int i = 0; i < contentArray.Length; i++)
                {
                    PdfCosStream hiCosStream = contentArray[i] as PdfCosStream;
                    // Array elements that are not streams are skipped.
                    if (hiCosStream != null)
                    {
                        hMain.ParseContent(hiCosStream.DecodedStream, false, false);
                    }
                }
                hMain.HandleEndParsing();
                if (hMain.BatesNumbers.Count > 0)
                {
                    // When several numbers were found, the last one in content order is returned.
                    hiBatesNumber = hMain.BatesNumbers[hMain.BatesNumbers.Count - 1];
                }
            }
            return hiBatesNumber;
        }
        /// <summary>
        /// Removes the Bates Number from target page.
        /// </summary>
        /// <param name="page">The page.</param>
        public static void RemoveBatesNumber(PdfPage page)
        {
            // Content is stripped first, then the /PieceInfo entries, starting from the page's own
            // dictionary.
            RemoveBatesNumberContent(page);
            RemoveBatesNumberPieceInfo(page.CosDictionary);
        }

        /// <summary>
        /// Rewrites the page's /Contents array in place; a page whose /Contents is absent or a
        /// single stream is left unchanged by this method.
        /// </summary>
        private static void RemoveBatesNumberContent(PdfPage page)
        {
            PdfCosArray contentArray = page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
            if (contentArray != null)
            {
                BatesNumberParser hMain = new BatesNumberParser(page, null);
                hMain.Context = page.ContentStreamContainer;
                // In remove mode the parser copies every operator to OutputStream except those
                // inside a /BatesN span.
                hMain.RemoveMode = true;

                PdfBlockStream blockStream = new PdfBlockStream();
                int index = 0;
                // streamStartIndex is the array slot of the first stream in the pending run, or -1
                // when there is none, and numStreams counts the streams in that run.
                int streamStartIndex = -1;
                int numStreams = 0;
                for (index = 0; index < contentArray.Length; index++)
                {
                    PdfCosStream contentStream = contentArray[index] as PdfCosStream;
                    if (contentStream != null)
                    {
                        // Consecutive streams whose IsGeneratedContent is false are concatenated. This lets
                        // a span split across streams be parsed as one unit. The run is flushed
                        // when a stream with IsGeneratedContent true follows or the array ends.
                        if (!contentStream.IsGeneratedContent)
                        {
                            if (streamStartIndex == -1)
                            {
                                streamStartIndex = index;
                            }
                            (contentStream.DecodedStream).WriteTo(blockStream);
                            numStreams++;
                        }
                        else if (blockStream.Position > 0)
                        {
                            // A generated stream ends a pending run: the concatenated bytes are
                            // parsed once, and the run's streams are replaced by one new
                            // Flate-compressed stream at the run's first slot.
                            blockStream.Position = 0;
                            hMain.OutputStream = new PdfBlockStream();
                            hMain.ParseContent(blockStream, true, true);
                            hMain.OutputStream.Position = 0;
                            PdfCosStream newContentStream = new PdfCosStream();
                            newContentStream[PdfNames.Filter] = PdfNames.FlateDecode;
                            newContentStream.InternalStream = Mivoza.Pdf.Core.Filters.Filter.Compress(hMain.OutputStream);
                            for (; numStreams > 0; numStreams--)
                            {
                                contentArray.RemoveAt(streamStartIndex);
                            }
                            contentArray.Insert(streamStartIndex, newContentStream);
                            // Trace with [A, B, G] where G is generated: A and B form the run and
                            // the array becomes [N, G]. Index is reset to 0, so the loop's
                            // increment moves to G at slot 1. G was not parsed in this iteration,
                            // so this revisit sends it through the in-place branch below.
                            index = streamStartIndex;
                            streamStartIndex = -1;
                            // Empties the buffer so the next run starts fresh.
                            blockStream.SetLength(0);
                        }
                        else
                        {
                            // A generated stream with no pending run is parsed on its own and its
                            // data replaced in place. It is recompressed when it already had a
                            // /Filter entry and stored raw otherwise.
                            hMain.OutputStream = new PdfBlockStream();
                            hMain.ParseContent(contentStream.DecodedStream, true, true);
                            hMain.OutputStream.Position = 0;
                            if (contentStream[PdfNames.Filter] != null)
                            {
                                contentStream.InternalStream = Mivoza.Pdf.Core.Filters.Filter.Compress(hMain.OutputStream);
                            }
                            else
                            {
                                contentStream.InternalStream = hMain.OutputStream;
                            }
                        }
                    }
                }
                // A run still pending when the array ends is flushed the same way; for example [G,
                // A, B] becomes [G, N], with A and B merged into N.
                if (blockStream.Position > 0)
                {
                    blockStream.Position = 0;
                    hMain.OutputStream = new PdfBlockStream();
                    hMain.ParseContent(blockStream, true, true);
                    hMain.OutputStream.Position = 0;
                    PdfCosStream newContentStream = new PdfCosStream();
                    newContentStream[PdfNames.Filter] = PdfNames.FlateDecode;
                    newContentStream.InternalStream = Mivoza.Pdf.Core.Filters.Filter.Compress(hMain.OutputStream);
                    for (; numStreams > 0; numStreams--)
                    {
                        contentArray.RemoveAt(streamStartIndex);
                    }
                    contentArray.Insert(streamStartIndex, newContentStream);
                }
            }
        }
        private static void RemoveBatesNumberPieceInfo(PdfCosDictionary dictionary)
        {
            // Starts the recursive walk with an empty visited set.
            RemoveBatesNumberPieceInfo(dictionary, new HashSet<PdfCosDictionary>());
        }
        private static void RemoveBatesNumberPieceInfo(PdfCosDictionary dictionary, HashSet<PdfCosDictionary> visited)
        {
            // Add returns false for a dictionary already in the set, so a form reachable under
            // several names or through a cycle of references is processed once and the recursion
            // ends.
            if (!visited.Add(dictionary))
            {
                return;
            }
            // Remove Bates Number from page Piece Info.
            PdfCosDictionary areaDictionary = dictionary[PdfNames.PieceInfo] as PdfCosDictionary;
            if (areaDictionary != null)
            {
                foreach (string hiString in areaDictionary.Keys)
                {
                    PdfCosDictionary aspectDictionary = areaDictionary[hiString] as PdfCosDictionary;
                    if (aspectDictionary != null)
                    {
                        // Only entries whose /Private value is /BatesN, as written by
                        // WriteBatesNumber, are set to null; other PieceInfo entries are left as
                        // they are.
                        if (aspectDictionary.GetString("/Private", "") == "/BatesN")
                        {
                            areaDictionary[hiString] = null;
                        }
                    }
                }
            }
            // Remove Bates Number from form xobjects.
            {
                PdfCosDictionary resources = dictionary[PdfNames.Resources] as PdfCosDictionary;
                if (resources != null)
                {
                    PdfCosDictionary xforms = resources[PdfNames.XObject] as PdfCosDictionary;
                    if (xforms != null)
                    {
                        foreach (string hiString in xforms.Keys)
                        {
                            PdfCosDictionary xform = xforms[hiString] as PdfCosDictionary;
                            if (xform != null)
                            {
                                // Only form XObjects are descended into, and only their /PieceInfo
                                // is cleared here; their content streams are not rewritten.
                                if (xform.GetString("/Subtype", "") == "/Form")
                                {
                                    RemoveBatesNumberPieceInfo(xform, visited);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Defines the properties for writing Bates Number on a page.
    /// </summary>
    public class PdfBatesNumberAppearance
    {
        private PdfFont font;
        private PdfBrush brush;
        private PdfPoint location;
        /// <summary>
        /// The alignments get no value in the constructor, so they start at their enum's zero
        /// value.
        /// </summary>
        private PdfStringHorizontalAlign horizontalAlign;
        private PdfStringVerticalAlign verticalAlign;

        /// <summary>
        /// Creates a new instance of PdfBatesNumberAppearance class with default values.
        /// </summary>
        public PdfBatesNumberAppearance()
        {
            // Font, brush and location start non-null and their setters reject null, so
            // WriteBatesNumber can read them without checks.
            font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 8);
            brush = new PdfBrush(new PdfRgbColor());
            location = new PdfPoint(0, 0);
        }

        /// <summary>
        /// Gets or sets the font for writing Bates Number.
        /// </summary>
        public PdfFont Font
        {
            get
            {
                return font;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Font");
                }
                else
                {
                    this.font = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the brush for writing Bates Number.
        /// </summary>
        public PdfBrush Brush
        {
            get
            {
                return brush;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Brush");
                }
                else
                {
                    this.brush = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the location where to write Bates Number.
        /// </summary>
        public PdfPoint Location
        {
            get
            {
                return location;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Location");
                }
                else
                {
                    this.location = value;
                }
            }
        }

        /// <summary>
        /// Gets or set horizontal alignment of the Bates Number when it is written.
        /// </summary>
        public PdfStringHorizontalAlign HorizontalAlign
        {
            get
            {
                return horizontalAlign;
            }
            set
            {
                this.horizontalAlign = value;
            }
        }
        /// <summary>
        /// Gets or set vertical alignment of the Bates Number when it is written.
        /// </summary>
        public PdfStringVerticalAlign VerticalAlign
        {
            get
            {
                return verticalAlign;
            }
            set
            {
                this.verticalAlign = value;
            }
        }
    }
}
