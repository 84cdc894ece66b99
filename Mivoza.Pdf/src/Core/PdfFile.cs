/*
 * Reads a PDF through a PdfDocumentParser, exposes its objects, pages, metadata and document-level
 * collections, and writes the document back out as a full file or as an incremental update.
 * Loading always builds the parser, then finds the cross-reference data (reading it or recovering
 * it), initializes security with the password and loads the catalog, before the catalog, Info
 * dictionary and security handler are copied into fields. The extraction methods then work through
 * _parser and turn page-object references into zero-based page numbers. Full writes go header,
 * then numbered objects (optionally packed into object streams), then xref table or stream, then
 * trailer. Incremental writes first number the page tree in CreateWriter and then continue
 * numbering from the writer's NextObjectNumber. _previousXrefOffset links loading and incremental
 * writing: its sign tells whether the source used xref streams, and its magnitude becomes /Prev.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core
{
    /// <summary>
    /// Provides low level access to the content of a PDF file.
    /// </summary>
    public class PdfFile
    {
        /// <summary>
        /// Seeded by CreateRandom; its only use here is the writer id of the inner SaveContext in
        /// WriteObjectStreams.
        /// </summary>
        private Random _random;
        /// <summary>
        /// Assigned only by Load when features are given; a full load leaves it 0. A negative value
        /// means the source used xref streams, which makes incremental writes skip the classic xref
        /// table and emit an xref stream instead.
        /// </summary>
        private long _previousXrefOffset;
        /// <summary>
        /// Root of the object graph; collected from here when writing and emitted as /Root in the
        /// trailer or xref stream.
        /// </summary>
        private CatalogDictionary _catalog;
        /// <summary>
        /// Written as an object before the catalog's objects and referenced as /Info when not null.
        /// </summary>
        private PdfCosDictionaryContainer _documentInfo;
        /// <summary>
        /// Taken from the security handler's GetSecurityInfo when writing with encryption; always
        /// saved through a pass-through handler so its own values stay unencrypted.
        /// </summary>
        private PdfCosDictionaryContainer _encryptDictionary;
        /// <summary>
        /// Taken from the parser after loading and passed to LoadObject so lazily loaded objects
        /// are read with the document's security settings.
        /// </summary>
        private PdfSecurityHandler _securityHandler;
        /// <summary>
        /// Owns the source stream and the xref entries; almost every extraction member reads
        /// through it, so it must be set before they are used.
        /// </summary>
        private PdfDocumentParser _parser;
        /// <summary>
        /// Extra bytes written right after the version header line when not null.
        /// </summary>
        private byte[] _headerBytes;
        /// <summary>
        /// Extra bytes written after the trailer dictionary or xref stream and before the startxref
        /// keyword.
        /// </summary>
        private byte[] _trailerBytes;

        /// <summary>
        /// Opens a file that has no password by passing null to the two-argument constructor.
        /// </summary>
        public PdfFile(Stream stream) : this(stream, null)
        {
        }

        /// <summary>
        /// Runs LoadFile only: catalog, Info, AcroForm, optional content and page tree, with no
        /// full object load and no exception wrapping, unlike the internal constructor that goes
        /// through Load.
        /// </summary>
        public PdfFile(Stream stream, string password)
        {
            LoadFile(stream, password);
            _catalog = _parser.Catalog;
            _documentInfo = _parser.DocumentInfo;
            _securityHandler = _parser.SecurityHandler;
            _random = CreateRandom();
        }

        /// <summary>
        /// Builds an empty document: a /Pages node with /Count 0 under a catalog of version /1.4.
        /// _parser stays null until the Parser property is set.
        /// </summary>
        internal PdfFile()
        {
            PdfCosDictionaryContainer pages = new PdfCosDictionaryContainer();
            pages[PdfNames.Type] = (PdfCosObject)PdfNames.Pages;
            pages[PdfNames.Count] = new PdfCosNumber(0d);

            _catalog = new CatalogDictionary();
            _catalog[PdfNames.Type] = (PdfCosObject)PdfNames.Catalog;
            // Stored as a name with its slash; WriteHeader strips the first character, so the
            // header gets "1.4".
            _catalog[PdfNames.Version] = new PdfCosName("/1.4");
            _catalog[PdfNames.Pages] = pages;
            _random = CreateRandom();
        }

        /// <summary>
        /// Delegates to Load, which rejects empty streams, wraps unexpected errors and can load
        /// only the selected features.
        /// </summary>
        internal PdfFile(Stream stream, string password, PdfDocumentFeatures features)
        {
            Load(stream, password, features);
        }

        /// <summary>
        /// Probes encryption with a throwaway parser, leaving any PdfFile untouched. keySize stays
        /// 0 unless the handler is RC4 or AES. If no xref can be read or recovered, no password
        /// check runs and the result depends only on what the parser's SecurityHandler holds.
        /// </summary>
        public static PdfEncryptionAlgorithm GetPdfFileEncryptionAlgorithm(Stream stream, out int keySize)
        {
            PdfEncryptionAlgorithm algorithm = PdfEncryptionAlgorithm.None;
            keySize = 0;

            long position = stream.Position;
            PdfDocumentParser parser = new PdfDocumentParser(stream);
            bool found = parser.TryReadXref();
            if (!found)
            {
                // Recovery scans from the position the stream had on entry, so the PDF is expected
                // to start there.
                found = parser.RecoverXref(position);
            }
            if (found)
            {
                // The result is ignored; only parser.SecurityHandler is read afterwards.
                parser.CheckPassword("", 0);
            }
            // Puts the caller's stream back where it was. An exception thrown above skips this and
            // leaves the position moved.
            stream.Position = position;

            PdfSecurityHandler handler = parser.SecurityHandler;
            // A null handler leaves the result at None.
            if (handler != null)
            {
                // PassThroughSecurityHandler is the no-encryption handler used for writing elsewhere, so it
                // is reported as None.
                if (handler is PassThroughSecurityHandler)
                {
                    algorithm = PdfEncryptionAlgorithm.None;
                }
                else if (handler is PdfRc4SecurityHandler)
                {
                    algorithm = PdfEncryptionAlgorithm.RC4;
                    keySize = (handler as PdfRc4SecurityHandler).KeySize;
                }
                else if (handler is PdfAesSecurityHandler)
                {
                    algorithm = PdfEncryptionAlgorithm.AES;
                    keySize = (handler as PdfAesSecurityHandler).KeySize;
                }
                else
                {
                    // Any handler type not matched above reports Unknown with keySize 0.
                    algorithm = PdfEncryptionAlgorithm.Unknown;
                }
            }

            return algorithm;
        }

        /// <summary>
        /// True for RC4, AES and Unknown handlers; false for no handler or the pass-through
        /// handler.
        /// </summary>
        public static bool IsPdfFileEncrypted(Stream stream)
        {
            int keySize = 0;
            return GetPdfFileEncryptionAlgorithm(stream, out keySize) != PdfEncryptionAlgorithm.None;
        }

        public static bool IsPdfFileUserPassword(Stream stream, string password)
        {
            // Password type 1 is sent to the parser's check; the owner variant below sends 2.
            return CheckPassword(stream, password, 1);
        }

        public static bool IsPdfFileOwnerPassword(Stream stream, string password)
        {
            return CheckPassword(stream, password, 2);
        }

        /// <summary>
        /// Same probe as GetPdfFileEncryptionAlgorithm: the stream position is restored afterwards,
        /// and false is returned when no xref data can be located.
        /// </summary>
        private static bool CheckPassword(Stream stream, string password, int passwordType)
        {
            bool isValid = false;

            long position = stream.Position;
            PdfDocumentParser parser = new PdfDocumentParser(stream);
            bool found = parser.TryReadXref();
            if (!found)
            {
                found = parser.RecoverXref(position);
            }
            if (found)
            {
                isValid = parser.CheckPassword(password, passwordType);
            }
            stream.Position = position;

            return isValid;
        }

        /// <summary>
        /// Length of the parser's xref entry array, so the numbers accepted by GetCosObjectByNumber
        /// run from 0 to this count minus 1.
        /// </summary>
        public int GetCosObjectCount()
        {
            return _parser.XrefEntries.Length;
        }

        /// <summary>
        /// Returns null for numbers past the xref array or for empty entries. Objects are loaded
        /// lazily with generation 0, and the result is cached in the entry so later calls return
        /// the same instance.
        /// </summary>
        public PdfCosObject GetCosObjectByNumber(uint objectNumber, bool loadStreamContent = true)
        {
            PdfCosObject cosObject = null;

            if (objectNumber < _parser.XrefEntries.Length)
            {
                PdfXrefEntry entry = _parser.XrefEntries[(int)objectNumber];
                if (entry != null)
                {
                    cosObject = entry.ReferencedObject;
                    PdfCosStream cosStream = cosObject as PdfCosStream;
                    // A stream whose content was not loaded (ContentNotLoaded) is reparsed only when
                    // content is requested. Objects that were never loaded are always parsed and
                    // cached back into the entry.
                    bool reloadStream = (cosStream != null ? cosStream.ContentNotLoaded : false) & loadStreamContent;
                    // An object is parsed when the entry holds nothing yet, or when it is a stream
                    // whose content was skipped and content is now requested. With
                    // loadStreamContent false, a content-less stream is returned as is.
                    if ((cosObject == null) | reloadStream)
                    {
                        // The generation is always 0 here, whatever the entry originally recorded.
                        PdfCosIndirectReference reference = new PdfCosIndirectReference((int)objectNumber, 0);
                        cosObject = _parser.LoadObject(reference, _securityHandler, loadStreamContent, "");
                        entry.ReferencedObject = cosObject;
                    }
                }
            }

            return cosObject;
        }

        /// <summary>
        /// Returns null when the trailer had no Info dictionary; otherwise wraps the loaded
        /// dictionary.
        /// </summary>
        public PdfDocumentInformation ExtractDocumentInformation()
        {
            PdfDocumentInformation info = null;
            if (_documentInfo != null)
            {
                info = new PdfDocumentInformation(_documentInfo);
            }
            return info;
        }

        /// <summary>
        /// /Metadata may be a stream object already in the catalog or an indirect reference
        /// resolved with its content loaded. The decoded bytes are read as UTF-8. Null is returned
        /// when neither form yields a stream.
        /// </summary>
        public string ExtractXmpMetadata()
        {
            string metadata = null;

            PdfCosStream metadataStream = _parser.Catalog[PdfNames.Metadata] as PdfCosStream;
            if (metadataStream == null)
            {
                PdfCosIndirectReference reference = _parser.Catalog[PdfNames.Metadata] as PdfCosIndirectReference;
                if (reference != null)
                {
                    metadataStream = GetCosObjectByNumber((uint)reference.ObjectNumber, true) as PdfCosStream;
                }
            }
            if (metadataStream != null)
            {
                byte[] data = (metadataStream.DecodedStream as PdfBlockStream).ToArray();
                metadata = Encoding.UTF8.GetString(data, 0, data.Length);
            }

            return metadata;
        }

        /// <summary>
        /// Same as the overload below with no clip rectangle, so the page keeps its own crop box.
        /// </summary>
        public PdfPageContent ExtractPageContent(int pageNumber, bool includeAnnotations = false, bool includeFormFields = false)
        {
            return ExtractPageContent(pageNumber, (PdfVisualRectangle)null, includeAnnotations, includeFormFields);
        }

        /// <summary>
        /// Builds a PdfPageContent from the dictionary returned by CopyPage. It can clip the page
        /// by replacing /CropBox, and it can bake annotations and form-field widgets into an extra
        /// content stream. /Annots is removed in every case.
        /// </summary>
        public PdfPageContent ExtractPageContent(int pageNumber, PdfVisualRectangle clipRectangle, bool includeAnnotations = false, bool includeFormFields = false)
        {
            PdfCosDictionary page = _parser.CopyPage(pageNumber);

            // The clip rectangle is in visual coordinates. Both corners are mapped into page space
            // using the crop box (or the media box when no crop box exists) and /Rotate, and the
            // result becomes the new /CropBox.
            if (clipRectangle != null)
            {
                PdfCosArray box = page[PdfNames.CropBox] as PdfCosArray;
                if (box == null)
                {
                    box = page[PdfNames.MediaBox] as PdfCosArray;
                }
                double left = box.GetElementAsNumber(0);
                double bottom = box.GetElementAsNumber(1);
                double right = box.GetElementAsNumber(2);
                double top = box.GetElementAsNumber(3);
                int rotation = page.GetInt(PdfNames.Rotate, 0);

                PdfPoint topLeft = PageSpaceHelper.VisualToPage(
                    new PdfPoint(clipRectangle.Left, clipRectangle.Top), left, bottom, right, top, rotation);
                PdfPoint bottomRight = PageSpaceHelper.VisualToPage(
                    new PdfPoint(clipRectangle.Left + clipRectangle.Width, clipRectangle.Top + clipRectangle.Height), left, bottom, right, top, rotation);
                PdfStandardRectangle clipBox = new PdfStandardRectangle(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
                page[PdfNames.CropBox] = clipBox.CosArray;
            }

            // The single | evaluates both flags; either one is enough to start flattening.
            if (includeAnnotations | includeFormFields)
            {
                // Puts /Contents into array form so streams can be prepended and appended. A lone
                // stream is wrapped in a new array. An existing array is copied and the copy is
                // put on the page, so the Insert and Add calls below do not touch the original
                // array.
                PdfCosArray contents = page[PdfNames.Contents] as PdfCosArray;
                if (contents == null)
                {
                    contents = new PdfCosArray();
                    if (page[PdfNames.Contents] != null)
                    {
                        contents.Add(page[PdfNames.Contents]);
                    }
                }
                else
                {
                    PdfCosArray contentsCopy = new PdfCosArray();
                    contentsCopy.AddRange(contents);
                    page[PdfNames.Contents] = contentsCopy;
                    contents = contentsCopy;
                }

                // Receives the drawing of every flattened annotation. The private Generated marker
                // identifies it as produced here.
                PdfCosStream annotationsStream = new PdfCosStream();
                annotationsStream[PrivateNames.Generated] = (PdfCosObject)PrivateNames.FlattenedAnnotations;
                annotationsStream.InternalStream = new PdfBlockStream();

                bool flattened = false;
                int index = 0;
                PdfCosArray annots = page[PdfNames.Annots] as PdfCosArray;
                if (annots != null && annots.Length > 0)
                {
                    if (includeAnnotations)
                    {
                        while (index < annots.Length)
                        {
                            PdfCosDictionary annotation = annots[index] as PdfCosDictionary;
                            if (annotation != null)
                            {
                                // Bit value 2 is the Hidden annotation flag and 32 is NoView in
                                // the PDF annotation flags; annotations with either set are kept
                                // out of the flattened output.
                                int flags = annotation.GetInt(PdfNames.F, 0);
                                // First pass: every visible annotation that is not a widget. index
                                // is not advanced after Remove because the following element
                                // shifts into the same slot.
                                if (annotation.GetKeyValueAsString(PdfNames.Subtype, "") != "/Widget" && (flags & 2) != 2 && (flags & 32) != 32)
                                {
                                    // Sets /P to this page before flattening, so the flattening
                                    // code sees the annotation's page.
                                    annotation[PdfNames.P] = page;
                                    FormFieldHelper.FlattenAnnotation(null, annotation, annotationsStream.InternalStream, false);
                                    flattened = true;
                                    annots.Remove(annotation);
                                }
                                else
                                {
                                    index++;
                                }
                            }
                            else
                            {
                                index++;
                            }
                        }
                    }

                    // Second pass over what remains: only visible widgets. index restarts at 0
                    // because the first pass may have left it at the end.
                    if (includeFormFields)
                    {
                        index = 0;
                        while (index < annots.Length)
                        {
                            PdfCosDictionary widget = annots[index] as PdfCosDictionary;
                            if (widget != null)
                            {
                                int flags = widget.GetInt(PdfNames.F, 0);
                                if (widget.GetKeyValueAsString(PdfNames.Subtype, "") == "/Widget" && (flags & 2) != 2 && (flags & 32) != 32)
                                {
                                    widget[PdfNames.P] = page;
                                    FormFieldHelper.FlattenAnnotation(null, widget, annotationsStream.InternalStream, false);
                                    flattened = true;
                                    annots.Remove(widget);
                                }
                                else
                                {
                                    index++;
                                }
                            }
                            else
                            {
                                index++;
                            }
                        }
                    }
                }

                // When anything was flattened, the original content is wrapped as q … Q, so
                // graphics-state changes inside it are undone before the flattened appearances,
                // which come last, are drawn.
                if (flattened)
                {
                    PdfCosStream saveState = new PdfCosStream();
                    saveState.InternalStream = new PdfBlockStream();
                    PdfTokenWriter.WriteText(saveState.InternalStream, "q\r\n");
                    contents.Insert(0, saveState);

                    PdfCosStream restoreState = new PdfCosStream();
                    restoreState.InternalStream = new PdfBlockStream();
                    // The leading space keeps Q apart from the last token of the preceding stream
                    // when the streams are read as one sequence.
                    PdfTokenWriter.WriteText(restoreState.InternalStream, " Q\r\n");
                    contents.Add(restoreState);

                    contents.Add(annotationsStream);
                }

                // A one-element array is not put on the page. With nothing flattened, the page
                // keeps its original /Contents (a wrapped single stream stays as it was). A page
                // with no /Contents stays without one.
                if (contents.Length > 1)
                {
                    page[PdfNames.Contents] = contents;
                }
            }

            // /Annots is cleared even when nothing was flattened, so annotations that were not
            // flattened are dropped from the extracted content.
            page[PdfNames.Annots] = null;

            PdfPageContent pageContent = new PdfPageContent(page);
            // Separation info is looked up by its literal key and resolved through the parser.
            PdfCosDictionary separationInfo = page["/SeparationInfo"] as PdfCosDictionary;
            if (separationInfo != null)
            {
                pageContent.SeparationInfo = new PdfSeparationInfo(separationInfo, _parser);
            }

            return pageContent;
        }

        /// <summary>
        /// Inclusive range with no bounds check and no swap; a reversed range returns an empty
        /// array, and out-of-range numbers fail inside the single-page overload.
        /// </summary>
        public PdfPageContent[] ExtractPageContent(int fromPage, int toPage, bool includeAnnotations = false, bool includeFormFields = false)
        {
            List<PdfPageContent> pageContents = new List<PdfPageContent>();
            for (int i = fromPage; i <= toPage; i++)
            {
                PdfPageContent pageContent = ExtractPageContent(i, includeAnnotations, includeFormFields);
                pageContents.Add(pageContent);
            }
            return pageContents.ToArray();
        }

        /// <summary>
        /// Collects the /Name of every /OCG entry in the page's /Resources /Properties. An OCG
        /// without /Name contributes an empty string. Returns null, not an empty array, when none
        /// are found.
        /// </summary>
        public string[] ExtractPageOptionalContentGroupNames(int pageNumber)
        {
            if (pageNumber < 0 || pageNumber >= _parser.PageCount)
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }

            PdfCosDictionary[] pages = _parser.GetPages(new int[] { pageNumber }, true, false);
            List<string> names = new List<string>();

            PdfCosDictionary resources = pages[0][PdfNames.Resources] as PdfCosDictionary;
            if (resources != null)
            {
                PdfCosDictionary properties = resources[PdfNames.Properties] as PdfCosDictionary;
                if (properties != null)
                {
                    foreach (string key in properties.Keys)
                    {
                        PdfCosDictionary property = properties[key] as PdfCosDictionary;
                        if (property != null && property.GetKeyValueAsString(PdfNames.Type, "") == "/OCG")
                        {
                            string name = property.GetKeyValueAsString(PdfNames.Name, "");
                            names.Add(name);
                        }
                    }
                }
            }

            if (names.Count > 0)
            {
                return names.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Pulls out the content drawn inside the optional content group named ocgName as a
        /// standalone page dictionary. It returns null when the page has no content streams or when
        /// nothing was extracted for that group.
        /// </summary>
        public PdfPageOptionalContent ExtractPageOptionalContentGroup(int pageNumber, string ocgName)
        {
            PdfPageOptionalContent optionalContent = null;

            PdfCosDictionary page = _parser.CopyPage(pageNumber);
            // /Contents may be an array or a single stream; a single stream is wrapped so both
            // cases loop the same way.
            PdfCosArray contents = page[PdfNames.Contents] as PdfCosArray;
            if (contents == null)
            {
                PdfCosStream contentStream = page[PdfNames.Contents] as PdfCosStream;
                if (contentStream != null)
                {
                    contents = new PdfCosArray();
                    contents.Add(contentStream);
                }
            }

            if (contents != null)
            {
                // One extractor handles every stream, so parser state and the collected resources
                // carry across stream boundaries as if the streams were one.
                LayerContentExtractor extractor = new LayerContentExtractor((PdfContentStreamContainer)null, (byte[])null);
                extractor.LayerName = ocgName;
                extractor.Context = page;
                for (int i = 0; i < contents.Length; i++)
                {
                    PdfCosStream contentStream = contents[i] as PdfCosStream;
                    if (contentStream != null)
                    {
                        extractor.ParseContent(contentStream.DecodedStream, false, false);
                    }
                }
                // Called once, after the last stream, to close out parsing before the output is
                // read.
                extractor.HandleEndParsing();

                if (extractor.ContentStream.Length > 0L)
                {
                    // The extractor's output is rewound before compression, so compression reads
                    // it from the start.
                    extractor.ContentStream.Position = 0L;
                    PdfCosStream ocgStream = new PdfCosStream();
                    ocgStream.InternalStream = Filters.Filter.Compress(extractor.ContentStream);
                    ocgStream[PdfNames.Filter] = (PdfCosObject)PdfNames.FlateDecode;

                    // The new page keeps the source's boxes and rotation, so the extracted layer
                    // is placed the same way as on the original page.
                    optionalContent = new PdfPageOptionalContent(new PdfCosDictionary()
                    {
                        [PdfNames.Contents] = ocgStream,
                        [PdfNames.Resources] = extractor.Resources,
                        [PdfNames.MediaBox] = page[PdfNames.MediaBox],
                        [PdfNames.CropBox] = page[PdfNames.CropBox],
                        [PdfNames.Rotate] = page[PdfNames.Rotate]
                    });
                }
            }

            return optionalContent;
        }

        /// <summary>
        /// Zero-based page number; anything outside 0 to PageCount-1 throws before any loading.
        /// </summary>
        public PdfPage ExtractPage(int pageNumber)
        {
            if (pageNumber < 0 || pageNumber >= _parser.PageCount)
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }
            return LoadPages(new int[] { pageNumber }, false)[0];
        }

        /// <summary>
        /// Both ends are validated, then swapped when reversed. For example, (5, 2) becomes pages
        /// 2, 3, 4, 5, which is four PdfPage objects.
        /// </summary>
        public PdfPage[] ExtractPages(int fromPage, int toPage)
        {
            if (fromPage < 0 || fromPage >= _parser.PageCount)
            {
                throw new ArgumentOutOfRangeException("fromPage");
            }
            if (toPage < 0 || toPage >= _parser.PageCount)
            {
                throw new ArgumentOutOfRangeException("toPage");
            }
            if (fromPage > toPage)
            {
                int temp = fromPage;
                fromPage = toPage;
                toPage = temp;
            }

            int[] pageNumbers = new int[toPage - fromPage + 1];
            for (int i = 0; i < pageNumbers.Length; i++)
            {
                pageNumbers[i] = fromPage + i;
            }
            return LoadPages(pageNumbers, false);
        }

        /// <summary>
        /// Reads the page dictionary without the PdfPage construction done by LoadPages and adds
        /// separation info when present.
        /// </summary>
        public PdfPageInfo ExtractPageInfo(int pageNumber)
        {
            if (pageNumber < 0 || pageNumber >= _parser.PageCount)
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }

            PdfCosDictionary[] pages = _parser.GetPages(new int[] { pageNumber }, false, false);
            PdfPageInfo pageInfo = new PdfPageInfo(pages[0]);
            PdfCosDictionary separationInfo = pages[0]["/SeparationInfo"] as PdfCosDictionary;
            if (separationInfo != null)
            {
                pageInfo.SeparationInfo = new PdfSeparationInfo(separationInfo, _parser);
            }
            return pageInfo;
        }

        /// <summary>
        /// Gives each page dictionary /CropBox (copied from /MediaBox) and /Rotate 0 when they are
        /// missing, then builds the PdfPage. LoadAnnotations must run before
        /// ConvertLinkDestinations, which walks page.Annotations. Fields and optional content
        /// groups are then bound using the parser's AcroForm and optional content data.
        /// </summary>
        internal PdfPage[] LoadPages(int[] pageNumbers, bool loadAll)
        {
            PdfCosDictionary[] pageDictionaries = _parser.GetPages(pageNumbers, true, loadAll);
            PdfPage[] pages = new PdfPage[pageNumbers.Length];
            for (int i = 0; i < pages.Length; i++)
            {
                PdfCosDictionary pageDictionary = pageDictionaries[i];
                if (pageDictionary[PdfNames.CropBox] == null)
                {
                    pageDictionary[PdfNames.CropBox] = pageDictionary[PdfNames.MediaBox];
                }
                if (pageDictionary[PdfNames.Rotate] == null)
                {
                    pageDictionary[PdfNames.Rotate] = new PdfCosNumber(0d);
                }

                PdfPage page = new PdfPage(pageDictionary as PdfCosDictionaryContainer, 3, true, true);
                page.LoadAnnotations();
                ConvertLinkDestinations(page);
                page.LoadFields(_parser.AcroForm);
                page.LoadOptionalContentGroups(_parser.OptionalContent);
                pages[i] = page;
            }
            return pages;
        }

        /// <summary>
        /// Rewrites link targets that point at page objects into page-number destinations. For
        /// example, if the referenced page object resolves to index 2, the first array element
        /// becomes the number 2. The result goes to link.Destination even when the target came from
        /// a GoTo action.
        /// </summary>
        private void ConvertLinkDestinations(PdfPage page)
        {
            for (int i = 0; i < page.Annotations.Count; i++)
            {
                if (page.Annotations[i].Type != PdfAnnotationType.Link)
                {
                    continue;
                }

                PdfLinkAnnotation link = page.Annotations[i] as PdfLinkAnnotation;
                PdfPageDirectDestination destination = link.Destination as PdfPageDirectDestination;
                if (destination == null)
                {
                    PdfGoToAction goToAction = link.Action as PdfGoToAction;
                    if (goToAction != null)
                    {
                        destination = goToAction.Destination as PdfPageDirectDestination;
                    }
                }

                if (destination != null)
                {
                    long pageObjectNumber = -1L;
                    // The page may be given as an indirect reference or as a loaded dictionary;
                    // the dictionary's OriginalObjectNumber stands in for the reference's number.
                    PdfCosIndirectReference reference = destination.DestinationArray[0] as PdfCosIndirectReference;
                    if (reference != null)
                    {
                        pageObjectNumber = reference.ObjectNumber;
                    }
                    else
                    {
                        PdfCosDictionaryContainer pageContainer = destination.DestinationArray[0] as PdfCosDictionaryContainer;
                        if (pageContainer != null)
                        {
                            pageObjectNumber = pageContainer.OriginalObjectNumber;
                        }
                    }

                    if (pageObjectNumber != -1L)
                    {
                        int pageIndex = _parser.GetPageIndex(pageObjectNumber);
                        // A negative index means the object is not a known page, and the
                        // destination is left unchanged.
                        if (pageIndex >= 0)
                        {
                            destination.DestinationArray[0] = new PdfCosNumber((double)pageIndex);
                            link.Destination = new PdfPageNumberDestination(destination.DestinationArray);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The JavaScript name tree is loaded into the catalog first; the collection is then built
        /// from the catalog.
        /// </summary>
        public PdfJavaScriptBlockCollection ExtractJavaScriptFragments()
        {
            _parser.LoadJavaScript();
            return new PdfJavaScriptBlockCollection(_catalog);
        }

        public PdfNamedDestinationCollection ExtractNamedDestinations()
        {
            return ExtractNamedDestinations(false);
        }

        /// <summary>
        /// Loads the /Dests data into the catalog, then converts each direct destination whose
        /// first element is an indirect page reference into a zero-based page-number destination.
        /// Destinations with a dictionary in that slot are left as they are.
        /// </summary>
        public PdfNamedDestinationCollection ExtractNamedDestinations(bool enableFastLookup)
        {
            _parser.LoadNamedDestinations();
            PdfNamedDestinationCollection namedDestinations = new PdfNamedDestinationCollection(_catalog, enableFastLookup);
            for (int i = 0; i < namedDestinations.Count; i++)
            {
                PdfPageDirectDestination destination = namedDestinations[i].Destination as PdfPageDirectDestination;
                if (destination != null)
                {
                    PdfCosIndirectReference reference = destination.DestinationArray[0] as PdfCosIndirectReference;
                    if (reference != null)
                    {
                        int pageIndex = _parser.GetPageIndex(reference.ObjectNumber);
                        if (pageIndex >= 0)
                        {
                            destination.DestinationArray[0] = new PdfCosNumber((double)pageIndex);
                            namedDestinations[i].Destination = new PdfPageNumberDestination(destination.DestinationArray);
                        }
                    }
                }
            }
            return namedDestinations;
        }

        /// <summary>
        /// Loads embedded files into the catalog before wrapping it; the meaning of the true
        /// argument lies in the parser.
        /// </summary>
        public PdfDocumentFileAttachmentCollection ExtractFileAttachments()
        {
            _parser.LoadEmbeddedFiles(true);
            return new PdfDocumentFileAttachmentCollection(_catalog);
        }

        /// <summary>
        /// Items are built into a scratch PdfFixedDocument's outline. Owner is then cleared, so the
        /// returned collection no longer points at that scratch document.
        /// </summary>
        public PdfOutlineItemCollection ExtractOutlines()
        {
            PdfFixedDocument document = new PdfFixedDocument();
            PdfCosDictionary outlines = _parser.LoadOutlines();
            if (outlines != null)
            {
                PdfCosDictionary first = outlines[PdfNames.First] as PdfCosDictionary;
                ExtractOutlineItems(first, document.Outline);
            }

            PdfOutlineItemCollection outline = document.Outline;
            outline.Owner = null;
            return outline;
        }

        /// <summary>
        /// Walks siblings by /Next in a loop and children by /First through recursion. /Next is
        /// read before the item is built. Both a direct page destination and a GoTo action's
        /// destination are turned into page numbers, the latter stored back on the action.
        /// </summary>
        private void ExtractOutlineItems(PdfCosDictionary node, PdfOutlineItemCollection items)
        {
            while (node != null)
            {
                PdfCosDictionary next = node[PdfNames.Next] as PdfCosDictionary;

                PdfOutlineItem item = new PdfOutlineItem(node);
                items.Add(item);

                PdfPageDirectDestination destination = item.Destination as PdfPageDirectDestination;
                if (destination != null)
                {
                    PdfCosIndirectReference reference = destination.DestinationArray[0] as PdfCosIndirectReference;
                    if (reference != null)
                    {
                        int pageIndex = _parser.GetPageIndex(reference.ObjectNumber);
                        if (pageIndex >= 0)
                        {
                            destination.DestinationArray[0] = new PdfCosNumber((double)pageIndex);
                            item.Destination = new PdfPageNumberDestination(destination.DestinationArray);
                        }
                    }
                }
                else
                {
                    PdfGoToAction goToAction = item.Action as PdfGoToAction;
                    if (goToAction != null)
                    {
                        destination = goToAction.Destination as PdfPageDirectDestination;
                        if (destination != null)
                        {
                            PdfCosIndirectReference reference = destination.DestinationArray[0] as PdfCosIndirectReference;
                            if (reference != null)
                            {
                                int pageIndex = _parser.GetPageIndex(reference.ObjectNumber);
                                if (pageIndex >= 0)
                                {
                                    destination.DestinationArray[0] = new PdfCosNumber((double)pageIndex);
                                    goToAction.Destination = new PdfPageNumberDestination(destination.DestinationArray);
                                }
                            }
                        }
                    }
                }

                // Children are added to item.Items, so depth in the outline tree matches depth in
                // the returned collections.
                ExtractOutlineItems(node[PdfNames.First] as PdfCosDictionary, item.Items);
                node = next;
            }
        }

        internal CatalogDictionary Catalog
        {
            get { return _catalog; }
        }

        internal PdfCosDictionaryContainer DocumentInfo
        {
            get { return _documentInfo; }
            set { _documentInfo = value; }
        }

        internal PdfCosDictionaryContainer EncryptDictionary
        {
            get { return _encryptDictionary; }
            set { _encryptDictionary = value; }
        }

        public PdfSecurityHandler SecurityHandler
        {
            get { return _securityHandler; }
        }

        internal PdfDocumentParser Parser
        {
            get { return _parser; }
            set { _parser = value; }
        }

        internal byte[] HeaderBytes
        {
            get { return _headerBytes; }
            set { _headerBytes = value; }
        }

        internal byte[] TrailerBytes
        {
            get { return _trailerBytes; }
            set { _trailerBytes = value; }
        }

        public int PageCount
        {
            // Comes from the parser, so it counts pages in the loaded file, not changes made in
            // memory elsewhere.
            get { return _parser.PageCount; }
        }

        /// <summary>
        /// Mixes clock ticks with the non-zero bytes of a new GUID by multiplication, which wraps
        /// on overflow in the default unchecked context. The 64-bit result is folded to an int by
        /// adding its low and high 32-bit halves. For example, 0x0000000500000003 gives 3 + 5 = 8.
        /// Zero bytes are skipped so the product never collapses to 0.
        /// </summary>
        internal Random CreateRandom()
        {
            byte[] guidBytes = Guid.NewGuid().ToByteArray();
            long seed = DateTime.Now.Ticks;
            for (int i = 0; i < guidBytes.Length; i++)
            {
                if (guidBytes[i] != 0)
                {
                    seed *= guidBytes[i];
                }
            }

            int low = (int)seed;
            int high = (int)((seed >> 32) & 0xFFFFFFFFL);
            return new Random(low + high);
        }

        /// <summary>
        /// A null or empty stream throws at once. Password, encryption and invalid-data exceptions
        /// pass through as they are; any other failure is wrapped in a PdfException with the cause
        /// attached. The fields are copied from the parser only after a successful load.
        /// </summary>
        internal void Load(Stream stream, string password, PdfDocumentFeatures features)
        {
            if (stream == null || stream.Length == 0L)
            {
                throw new PdfException("Invalid PDF file, its length is 0 bytes.");
            }

            try
            {
                if (features != null)
                {
                    // Only this path records the xref offset, signed by LoadFileWithFeatures; full
                    // loads leave _previousXrefOffset at 0.
                    _previousXrefOffset = LoadFileWithFeatures(stream, password, features);
                }
                else
                {
                    LoadFullFile(stream, password);
                }
            }
            catch (PdfInvalidPasswordException)
            {
                throw;
            }
            catch (PdfEncryptionException)
            {
                throw;
            }
            catch (PdfInvalidDataException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new PdfException("Cannot load PDF file.", ex);
            }

            _catalog = _parser.Catalog;
            _documentInfo = _parser.DocumentInfo;
            _securityHandler = _parser.SecurityHandler;
            _random = CreateRandom();
        }

        /// <summary>
        /// Beyond LoadFile, it loads every page, reads every object while fixing stream lengths,
        /// and resolves all references, so the whole graph is in memory.
        /// </summary>
        private void LoadFullFile(Stream stream, string password)
        {
            LoadFile(stream, password);
            _parser.LoadPages();
            _parser.LoadAllObjectsRepairingLengths();
            _parser.ResolveAllReferences();
        }

        /// <summary>
        /// When neither reading nor recovery finds xref data, the parser is still stored but
        /// nothing else is loaded. The order puts InitializeSecurity before any catalog object is
        /// read.
        /// </summary>
        private void LoadFile(Stream stream, string password)
        {
            long position = stream.Position;
            _parser = new PdfDocumentParser(stream);
            bool found = _parser.TryReadXref();
            if (!found)
            {
                found = _parser.RecoverXref(position);
            }
            if (found)
            {
                _parser.InitializeSecurity(password);
                _parser.LoadCatalog();
                _parser.LoadDocumentInfo();
                _parser.LoadAcroForm();
                _parser.LoadOptionalContent();
                _parser.LoadPagesRoot();
                _parser.LoadPageTreeFromCatalog();
            }
        }

        /// <summary>
        /// Loads the catalog and only the parts enabled in features. It returns the startxref
        /// offset, negated when the file uses xref streams; for example, 51234 becomes -51234. It
        /// returns 0 when no xref data was found.
        /// </summary>
        private long LoadFileWithFeatures(Stream stream, string password, PdfDocumentFeatures features)
        {
            long position = stream.Position;
            _parser = new PdfDocumentParser(stream);
            long xrefOffset = 0L;
            bool found = _parser.TryReadXref();
            if (!found)
            {
                found = _parser.RecoverXref(position);
            }

            if (found)
            {
                xrefOffset = _parser.StartXrefOffset;
                if (_parser.UsesXrefStreams)
                {
                    xrefOffset = -xrefOffset;
                }

                _parser.InitializeSecurity(password);
                _parser.LoadCatalog();
                _parser.LoadDocumentInfo();
                if (features.EnablePages)
                {
                    _parser.LoadPagesRoot();
                    _parser.LoadPages();
                }

                // Each catalog key is loaded according to its feature flag. /Names is split into
                // its JavaScript, embedded-file, destination and thread parts. Any key not listed
                // is always loaded.
                foreach (string key in _parser.Catalog.Keys)
                {
                    switch (key)
                    {
                        case "/Pages":
                            if (features.EnablePages)
                            {
                                _parser.LoadCatalogEntry(key);
                            }
                            break;
                        case "/Outlines":
                            if (features.EnableDocumentOutline)
                            {
                                _parser.LoadCatalogEntry("/Outlines");
                            }
                            break;
                        case "/AcroForm":
                            if (features.EnableDocumentFormFields)
                            {
                                _parser.LoadCatalogEntry("/AcroForm");
                            }
                            break;
                        case "/Names":
                            if (features.EnableDocumentJavaScriptBlocks)
                            {
                                _parser.LoadCatalogEntry("/JavaScript");
                            }
                            if (features.EnableDocumentFileAttachments)
                            {
                                _parser.LoadCatalogEntry("/EmbeddedFiles");
                            }
                            if (features.EnableDocumentNamedDestinations)
                            {
                                _parser.LoadCatalogEntry("/Dests");
                            }
                            if (features.EnableDocumentThreads)
                            {
                                _parser.LoadCatalogEntry("/Threads");
                            }
                            break;
                        case "/StructTreeRoot":
                            if (features.EnableDocumentStructureTree)
                            {
                                _parser.LoadCatalogEntry("/StructTreeRoot");
                            }
                            break;
                        default:
                            _parser.LoadCatalogEntry(key);
                            break;
                    }
                }

                // Loads every page, with annotations and graphics only when their feature flags
                // are set.
                if (features.EnablePages)
                {
                    for (int i = 0; i < _parser.PageCount; i++)
                    {
                        _parser.LoadPage(i, features.EnablePageAnnotations, features.EnablePageGraphics);
                    }
                }

                // Clears the modified flag set by the loads above, so the catalog starts out
                // unchanged.
                _parser.Catalog.IsModified = false;
            }

            return xrefOffset;
        }

        /// <summary>
        /// Writes a complete file. With object streams no classic table is written; WriteTrailer
        /// then places an xref stream and finds its offset itself. A previousXrefOffset of 0 keeps
        /// /Prev out.
        /// </summary>
        internal void WriteFullFile(Stream stream, byte[] fileId, PdfSecurityHandler securityHandler, bool useObjectStreams, int writerId)
        {
            WriteHeader(stream);
            SaveContext writer = WriteObjects(stream, securityHandler, useObjectStreams, writerId);
            long xrefOffset = 0L;
            if (!useObjectStreams)
            {
                xrefOffset = WriteXrefTable(writer);
            }
            WriteTrailer(writer, xrefOffset, 0L, fileId, useObjectStreams);
        }

        private void WriteHeader(Stream stream)
        {
            // Falls back to /1.4 when the catalog has no /Version, and drops the leading slash
            // before writing the header.
            string version = _catalog.GetKeyValueAsString(PdfNames.Version, "/1.4");
            version = version.Substring(1);
            PdfTokenWriter.WriteHeader(stream, version);
            if (_headerBytes != null)
            {
                stream.Write(_headerBytes, 0, _headerBytes.Length);
            }
        }

        /// <summary>
        /// Numbers objects from 1: the Info dictionary first, then the encryption dictionary, then
        /// everything reachable from the catalog. Offsets has one slot per number plus slot 0. For
        /// example, Info, Encrypt and 10 catalog objects that take one number each get 1 to 12,
        /// leaving objectNumber at 13 and Offsets with 13 slots.
        /// </summary>
        private SaveContext WriteObjects(Stream stream, PdfSecurityHandler securityHandler, bool useObjectStreams, int writerId)
        {
            PdfSecurityHandler writerSecurityHandler = securityHandler ?? new PassThroughSecurityHandler();
            SaveContext writer = new SaveContext(writerId, stream, writerSecurityHandler, false);

            long objectNumber = 1L;
            writer.NextObjectNumber = objectNumber;
            if (_documentInfo != null)
            {
                objectNumber = _documentInfo.AssignNumberOnce(writer, objectNumber);
            }
            if (securityHandler != null)
            {
                // The encryption dictionary is replaced by the one from the handler given for this
                // write.
                _encryptDictionary = securityHandler.GetSecurityInfo();
                objectNumber = _encryptDictionary.AssignNumberOnce(writer, objectNumber);
            }

            LinkedList<IIndirectObject> objects = _catalog.CollectIndirectObjects(writer);
            foreach (IIndirectObject obj in objects)
            {
                objectNumber = obj.AssignObjectNumberNoCheck(writer, objectNumber);
            }

            writer.Offsets = new long[objectNumber - writer.NextObjectNumber + 1L];

            if (_documentInfo != null)
            {
                _documentInfo.Save(writer, _documentInfo.AssignedObjectNumber);
            }
            if (_encryptDictionary != null)
            {
                // The encryption dictionary is saved through a pass-through handler and the
                // writer's handler is then put back.
                PdfSecurityHandler savedHandler = writer.SecurityHandler;
                writer.SecurityHandler = new PassThroughSecurityHandler();
                _encryptDictionary.Save(writer, _encryptDictionary.AssignedObjectNumber);
                writer.SecurityHandler = savedHandler;
            }

            // Streams and the catalog are written as top-level objects. Every other collected
            // object goes into object streams; the PDF format does not allow stream objects inside
            // object streams.
            if (useObjectStreams)
            {
                List<IIndirectObject> compressibleObjects = new List<IIndirectObject>();
                List<IIndirectObject> directObjects = new List<IIndirectObject>();
                foreach (IIndirectObject obj in objects)
                {
                    if (obj is PdfCosStream)
                    {
                        directObjects.Add(obj);
                    }
                    else if ((object)obj == (object)_catalog)
                    {
                        directObjects.Add(obj);
                    }
                    else
                    {
                        compressibleObjects.Add(obj);
                    }
                }

                // Object streams are numbered from objectNumber onward, so the offset table is
                // enlarged afterwards to cover their numbers.
                List<PdfCosStream> objectStreams = WriteObjectStreams(writer, compressibleObjects, ref objectNumber);
                writer.EnsureOffsetCapacity(objectNumber);
                writer.NextObjectNumber = objectNumber;

                // Top-level objects are written before the object streams; both use the numbers
                // assigned earlier.
                for (int i = 0; i < directObjects.Count; i++)
                {
                    directObjects[i].WriteNoCheck(writer, directObjects[i].Number);
                }
                for (int i = 0; i < objectStreams.Count; i++)
                {
                    objectStreams[i].WriteNoCheck(writer, objectStreams[i].Number);
                }
            }
            else
            {
                foreach (IIndirectObject obj in objects)
                {
                    obj.WriteNoCheck(writer, obj.Number);
                }
            }

            return writer;
        }

        /// <summary>
        /// Writes a single subsection from object 0. Entry 0 is the free head with generation
        /// 65535. Every other entry is a 10-digit offset with generation 0, marked in use. For
        /// example, offset 1234 becomes "0000001234 00000 n" plus CRLF, the 20-byte entry the PDF
        /// format requires.
        /// </summary>
        private long WriteXrefTable(SaveContext writer)
        {
            long xrefOffset = writer.Output.Position;

            string header = string.Format(CultureInfo.InvariantCulture, "xref\r\n0 {0}\r\n", writer.Offsets.Length);
            PdfTokenWriter.WriteText(writer.Output, header);
            PdfTokenWriter.WriteText(writer.Output, "0000000000 65535 f\r\n");
            for (int i = 1; i < writer.Offsets.Length; i++)
            {
                string entry = string.Format(CultureInfo.InvariantCulture, "{0:0000000000} 00000 n\r\n", writer.Offsets[i]);
                PdfTokenWriter.WriteText(writer.Output, entry);
            }

            return xrefOffset;
        }

        /// <summary>
        /// The /ID array holds two identical hex strings built from the first 16 bytes of fileId,
        /// so fileId needs at least 16 bytes. It writes a classic trailer dictionary, or an xref
        /// stream when xref streams are requested or the previous section was an xref stream
        /// (negative previousXrefOffset). It ends with the trailer bytes, startxref and %%EOF.
        /// </summary>
        private void WriteTrailer(SaveContext writer, long xrefOffset, long previousXrefOffset, byte[] fileId, bool useXrefStream)
        {
            string id = string.Format(CultureInfo.InvariantCulture,
                "<{0:X02}{1:X02}{2:X02}{3:X02}{4:X02}{5:X02}{6:X02}{7:X02}{8:X02}{9:X02}{10:X02}{11:X02}{12:X02}{13:X02}{14:X02}{15:X02}>",
                new object[]
                {
                    fileId[0], fileId[1], fileId[2], fileId[3], fileId[4], fileId[5], fileId[6], fileId[7],
                    fileId[8], fileId[9], fileId[10], fileId[11], fileId[12], fileId[13], fileId[14], fileId[15]
                });
            PdfCosArray idArray = new PdfCosArray();
            idArray.Add(new PdfCosRawString(id));
            idArray.Add(new PdfCosRawString(id));

            if (previousXrefOffset >= 0L && !useXrefStream)
            {
                PdfTokenWriter.WriteText(writer.Output, "trailer\r\n");
                PdfCosDictionary trailer = new PdfCosDictionary();
                trailer[PdfNames.Size] = new PdfCosNumber((double)writer.Offsets.Length);
                trailer[PdfNames.Root] = _catalog;
                if (_documentInfo != null)
                {
                    trailer[PdfNames.Info] = _documentInfo;
                }
                if (_encryptDictionary != null)
                {
                    trailer[PdfNames.Encrypt] = _encryptDictionary;
                }
                // /Prev is written as the absolute value, so a negative offset recorded for an
                // xref-stream source becomes a positive file position.
                if (previousXrefOffset != 0L)
                {
                    trailer[PdfNames.Prev] = new PdfCosNumber((double)Math.Abs(previousXrefOffset));
                }
                trailer[PdfNames.ID] = idArray;
                trailer.Save(writer, 0L);
            }
            else
            {
                PdfCosStream xrefStream;
                if (useXrefStream)
                {
                    // The xref stream starts at the current position, and that position becomes
                    // the startxref value.
                    xrefOffset = writer.Output.Position;
                    xrefStream = CreateXrefStream(writer, xrefOffset);
                    if (_encryptDictionary != null)
                    {
                        xrefStream[PdfNames.Encrypt] = _encryptDictionary;
                    }
                }
                else
                {
                    // Reached for incremental updates of xref-stream sources. The xrefOffset
                    // passed in is the position where this stream is now saved, because the
                    // xref-table step wrote nothing.
                    xrefStream = CreateSectionedXrefStream(writer);
                    if (_encryptDictionary != null)
                    {
                        xrefStream[PdfNames.Encrypt] = _encryptDictionary;
                    }
                }

                xrefStream[PdfNames.Root] = _catalog;
                xrefStream[PdfNames.Size] = new PdfCosNumber((double)writer.Offsets.Length);
                if (previousXrefOffset != 0L)
                {
                    xrefStream[PdfNames.Prev] = new PdfCosNumber((double)Math.Abs(previousXrefOffset));
                }
                xrefStream[PdfNames.ID] = idArray;
                // The xref stream is saved unencrypted. The writer keeps the pass-through handler
                // afterwards, since only the closing text follows.
                writer.SecurityHandler = new PassThroughSecurityHandler();
                xrefStream.Save(writer, 0L);
            }

            PdfTokenWriter.WriteText(writer.Output, "\r\n");
            if (_trailerBytes != null)
            {
                writer.Output.Write(_trailerBytes, 0, _trailerBytes.Length);
            }
            PdfTokenWriter.WriteText(writer.Output, "startxref\r\n");
            PdfTokenWriter.WriteIntegers(writer.Output, new long[] { xrefOffset });
            PdfTokenWriter.WriteText(writer.Output, "\r\n%%EOF\r\n");
        }

        /// <summary>
        /// A firstObjectNumber of 1 means a new file: the header is written and the writer is not
        /// incremental. Any other value starts an incremental section. The page tree is numbered
        /// first, depth-first from the root. For example, a root with two page kids starting at 1
        /// gets 1, 2 and 3, and NextObjectNumber becomes 4 if each takes one number.
        /// </summary>
        internal SaveContext CreateWriter(Stream stream, PdfSecurityHandler securityHandler, long firstObjectNumber, int writerId)
        {
            bool incremental = true;
            if (firstObjectNumber == 1L)
            {
                WriteHeader(stream);
                incremental = false;
            }
            if (securityHandler != null)
            {
                // The encryption dictionary is captured here so WriteIncrementalObjects can number
                // and save it.
                _encryptDictionary = securityHandler.GetSecurityInfo();
            }

            securityHandler = securityHandler ?? new PassThroughSecurityHandler();
            SaveContext writer = new SaveContext(writerId, stream, securityHandler, incremental);
            PdfCosDictionaryContainer pages = _catalog[PdfNames.Pages] as PdfCosDictionaryContainer;
            firstObjectNumber = AssignPageTreeObjectNumbers(pages, writer, firstObjectNumber);
            writer.NextObjectNumber = firstObjectNumber;

            return writer;
        }

        /// <summary>
        /// Pre-order numbering: a node takes its number before its kids do. Kids that are not
        /// dictionary containers are skipped.
        /// </summary>
        private long AssignPageTreeObjectNumbers(PdfCosDictionaryContainer node, SaveContext writer, long objectNumber)
        {
            objectNumber = node.AssignNumberOnce(writer, objectNumber);
            PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;
            if (kids != null)
            {
                for (int i = 0; i < kids.Length; i++)
                {
                    PdfCosDictionaryContainer kid = kids[i] as PdfCosDictionaryContainer;
                    if (kid != null)
                    {
                        objectNumber = AssignPageTreeObjectNumbers(kid, writer, objectNumber);
                    }
                }
            }
            return objectNumber;
        }

        /// <summary>
        /// Continues numbering after the page tree: Info, Encrypt, then the catalog's collected
        /// objects. The offset table is grown to the highest assigned number. For an incremental
        /// writer, the subsection table is skipped when the source used xref streams. The trailer
        /// links back through _previousXrefOffset.
        /// </summary>
        internal void WriteIncrementalObjects(SaveContext writer, byte[] fileId)
        {
            long objectNumber = writer.NextObjectNumber;
            if (_documentInfo != null)
            {
                objectNumber = _documentInfo.AssignNumberOnce(writer, objectNumber);
            }
            if (_encryptDictionary != null)
            {
                objectNumber = _encryptDictionary.AssignNumberOnce(writer, objectNumber);
            }

            Dictionary<IIndirectObject, bool> objects = _catalog.CollectIndirectObjects();
            foreach (KeyValuePair<IIndirectObject, bool> entry in objects)
            {
                objectNumber = entry.Key.AssignObjectNumber(writer, objectNumber);
            }
            writer.EnsureOffsetCapacity(objectNumber - 1L);

            if (_documentInfo != null)
            {
                _documentInfo.Save(writer, _documentInfo.AssignedObjectNumber);
            }
            if (_encryptDictionary != null)
            {
                PdfSecurityHandler savedHandler = writer.SecurityHandler;
                writer.SecurityHandler = new PassThroughSecurityHandler();
                _encryptDictionary.Save(writer, _encryptDictionary.AssignedObjectNumber);
                writer.SecurityHandler = savedHandler;
            }

            foreach (KeyValuePair<IIndirectObject, bool> entry in objects)
            {
                // Objects are written in the same dictionary order used for numbering; the
                // dictionary's bool values are not read here.
                entry.Key.Write(writer, entry.Key.Number);
            }

            long xrefOffset = 0L;
            if (writer.Incremental)
            {
                xrefOffset = WriteIncrementalXrefTable(writer, _previousXrefOffset < 0L);
            }
            else
            {
                xrefOffset = WriteXrefTable(writer);
            }
            WriteTrailer(writer, xrefOffset, _previousXrefOffset, fileId, false);
        }

        /// <summary>
        /// Appends after the existing end of the stream. A line feed (byte 10) first separates the
        /// new section from the previous %%EOF. The objects are written while the writer is
        /// created, then the xref data and trailer follow.
        /// </summary>
        internal void AppendIncrementalUpdate(Stream stream, byte[] fileId, PdfSecurityHandler securityHandler, long firstObjectNumber)
        {
            stream.Seek(0L, SeekOrigin.End);
            stream.WriteByte((byte)10);
            SaveContext writer = CreateIncrementalWriter(stream, securityHandler, firstObjectNumber);
            long xrefOffset = WriteIncrementalXrefTable(writer, _previousXrefOffset < 0L);
            WriteTrailer(writer, xrefOffset, _previousXrefOffset, fileId, false);
        }

        /// <summary>
        /// Builds an incremental writer with a random id, numbers the Info dictionary and the
        /// collected objects from objectNumber, and writes them at once. When the source used xref
        /// streams, Offsets gets one extra slot, at the number the sectioned xref stream later
        /// takes from NextObjectNumber.
        /// </summary>
        private SaveContext CreateIncrementalWriter(Stream stream, PdfSecurityHandler securityHandler, long objectNumber)
        {
            Random idGenerator = new Random();
            securityHandler = securityHandler ?? new PassThroughSecurityHandler();
            SaveContext writer = new SaveContext(idGenerator.Next(), stream, securityHandler, true);
            writer.NextObjectNumber = objectNumber;
            if (_documentInfo != null)
            {
                objectNumber = _documentInfo.AssignNumberOnce(writer, objectNumber);
            }

            Dictionary<IIndirectObject, bool> objects = _catalog.CollectIndirectObjects();
            foreach (KeyValuePair<IIndirectObject, bool> entry in objects)
            {
                objectNumber = entry.Key.AssignObjectNumber(writer, objectNumber);
            }

            writer.NextObjectNumber = objectNumber;
            if (_previousXrefOffset < 0L)
            {
                objectNumber++;
            }
            writer.Offsets = new long[objectNumber];

            if (_documentInfo != null)
            {
                _documentInfo.Save(writer, _documentInfo.AssignedObjectNumber);
            }
            foreach (KeyValuePair<IIndirectObject, bool> entry in objects)
            {
                entry.Key.Write(writer, entry.Key.Number);
            }

            return writer;
        }

        /// <summary>
        /// Writes subsections of consecutive non-zero offsets and returns the table's start. For
        /// offsets [0, 0, 500, 620, 0, 900] it writes "2 2" with two entries, then "5 1" with one.
        /// After each run, the extra index++ steps over the zero, or the end, that ended it. With
        /// skipTable it writes nothing and returns the current position.
        /// </summary>
        private long WriteIncrementalXrefTable(SaveContext writer, bool skipTable)
        {
            long xrefOffset = writer.Output.Position;
            if (!skipTable)
            {
                PdfTokenWriter.WriteText(writer.Output, "xref\n");
                int index = 1;
                while (index < writer.Offsets.Length)
                {
                    if (writer.Offsets[index] != 0L)
                    {
                        int count = 0;
                        int j = index;
                        while (j < writer.Offsets.Length && writer.Offsets[j] != 0L)
                        {
                            count++;
                            j++;
                        }

                        string section = string.Format(CultureInfo.InvariantCulture, "{0} {1}\n", index, count);
                        PdfTokenWriter.WriteText(writer.Output, section);
                        for (j = index; j < index + count; j++)
                        {
                            string entry = string.Format(CultureInfo.InvariantCulture, "{0:0000000000} 00000 n\r\n", writer.Offsets[j]);
                            PdfTokenWriter.WriteText(writer.Output, entry);
                        }
                        index += count;
                    }
                    index++;
                }

                // Only "xref\n" (5 bytes) was written, because no object had an offset; an empty
                // "0 0" subsection is added so the table still has a subsection header.
                if (writer.Output.Position - xrefOffset <= 5L)
                {
                    PdfTokenWriter.WriteText(writer.Output, "0 0\n");
                }
            }
            return xrefOffset;
        }

        /// <summary>
        /// Fills the whole buffer most-significant byte first; higher bits that do not fit are
        /// dropped. For example, 0x1234 in 3 bytes becomes 00 12 34.
        /// </summary>
        private void WriteBigEndian(long value, byte[] buffer)
        {
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[buffer.Length - i - 1] = (byte)(value & 255L);
                value >>= 8;
            }
        }

        /// <summary>
        /// Builds an xref stream covering numbers 0 to Offsets.Length-1. The last slot gets the
        /// stream's own offset. The field width is the number of bytes needed for that offset; for
        /// example, 70000 (0x11170) needs 3 bytes, giving /W [1 3 1].
        /// </summary>
        private PdfCosStream CreateXrefStream(SaveContext writer, long xrefOffset)
        {
            writer.Offsets[writer.Offsets.Length - 1] = xrefOffset;
            long maxOffset = writer.Offsets[writer.Offsets.Length - 1];
            int width = 0;
            for (; maxOffset > 0L; maxOffset >>= 8)
            {
                width++;
            }

            byte[] buffer = new byte[width];
            PdfBlockStream data = new PdfBlockStream();
            // Entry 0 is type 0 (free) with 65535 in the offset field and generation 0.
            data.WriteByte((byte)0);
            WriteBigEndian(65535L, buffer);
            data.Write(buffer, 0, width);
            data.WriteByte((byte)0);

            for (int i = 1; i < writer.Offsets.Length; i++)
            {
                byte entryType = 1;
                byte generation = 0;
                long offset = writer.Offsets[i];
                // Negative offsets come from WriteObjectStreams as -((streamNumber << 8) + index).
                // They become type 2 entries holding the stream number and the index. For example,
                // stream 40, index 3 is stored as -10243 and decoded back to 40 and 3.
                if (offset < 0L)
                {
                    offset = -offset;
                    generation = (byte)(offset & 255L);
                    offset >>= 8;
                    entryType = 2;
                }
                data.WriteByte(entryType);
                WriteBigEndian(offset, buffer);
                data.Write(buffer, 0, width);
                data.WriteByte(generation);
            }

            PdfCosStream xrefStream = new PdfCosStream();
            // The xref stream takes the next free number and moves NextObjectNumber past it.
            writer.NextObjectNumber = xrefStream.AssignNumberOnce(writer, writer.NextObjectNumber);
            xrefStream.InternalStream = Filters.Filter.Compress(data);
            xrefStream[PdfNames.Filter] = (PdfCosObject)PdfNames.FlateDecode;
            xrefStream[PdfNames.Type] = (PdfCosObject)PdfNames.XRef;
            xrefStream[PdfNames.W] = new PdfCosArray(new double[] { 1d, width, 1d });

            PdfCosArray index = new PdfCosArray();
            index.Add(new PdfCosNumber(0d));
            // One subsection from 0 covering every slot, including slots left at 0, which are
            // written as type 1 with offset 0.
            index.Add(new PdfCosNumber((double)writer.Offsets.Length));
            xrefStream[PdfNames.Index] = index;
            if (_documentInfo != null)
            {
                xrefStream[PdfNames.Info] = _documentInfo;
            }

            return xrefStream;
        }

        /// <summary>
        /// Builds an xref stream for incremental updates that lists only runs of non-zero offsets,
        /// each as a start/count pair in /Index. The width comes from the second-to-last slot,
        /// because the last one is reserved for this stream. Every entry is type 1 with generation
        /// 0.
        /// </summary>
        private PdfCosStream CreateSectionedXrefStream(SaveContext writer)
        {
            long maxOffset = writer.Offsets[writer.Offsets.Length - 2];
            int width = 0;
            for (; maxOffset > 0L; maxOffset >>= 8)
            {
                width++;
            }

            byte[] buffer = new byte[width];
            PdfCosArray index = new PdfCosArray();
            PdfBlockStream data = new PdfBlockStream();

            int start = 1;
            while (start < writer.Offsets.Length)
            {
                if (writer.Offsets[start] != 0L)
                {
                    int count = 0;
                    int j = start;
                    while (j < writer.Offsets.Length && writer.Offsets[j] != 0L)
                    {
                        count++;
                        j++;
                    }

                    // Each run adds its first object number and its length to /Index, in the same
                    // order its entries are written.
                    index.Add(new PdfCosNumber((double)start));
                    index.Add(new PdfCosNumber((double)count));
                    for (j = start; j < start + count; j++)
                    {
                        data.WriteByte((byte)1);
                        WriteBigEndian(writer.Offsets[j], buffer);
                        data.Write(buffer, 0, width);
                        data.WriteByte((byte)0);
                    }
                    start += count;
                }
                start++;
            }

            PdfCosStream xrefStream = new PdfCosStream();
            writer.NextObjectNumber = xrefStream.AssignNumberOnce(writer, writer.NextObjectNumber);
            xrefStream.InternalStream = Filters.Filter.Compress(data);
            xrefStream[PdfNames.Filter] = (PdfCosObject)PdfNames.FlateDecode;
            xrefStream[PdfNames.Type] = (PdfCosObject)PdfNames.XRef;
            xrefStream[PdfNames.W] = new PdfCosArray(new double[] { 1d, width, 1d });
            xrefStream[PdfNames.Index] = index;
            if (_documentInfo != null)
            {
                xrefStream[PdfNames.Info] = _documentInfo;
            }

            return xrefStream;
        }

        /// <summary>
        /// Serializes objects directly into a buffer, up to 256 per object stream. Each stream gets
        /// an ASCII "number offset" header, /N for the object count and /First for the header
        /// length, and is compressed. Each object's Offsets slot gets the negative encoding decoded
        /// by CreateXrefStream. Streams are numbered from objectNumber, which is advanced past
        /// them.
        /// </summary>
        private List<PdfCosStream> WriteObjectStreams(SaveContext writer, List<IIndirectObject> objects, ref long objectNumber)
        {
            List<PdfCosStream> objectStreams = new List<PdfCosStream>();
            int count = 0;
            PdfBlockStream data = new PdfBlockStream();
            SaveContext dataWriter = new SaveContext(_random.Next(), data, new PassThroughSecurityHandler(), false);
            StringBuilder header = new StringBuilder();

            for (int i = 0; i < objects.Count; i++)
            {
                // Offsets in the header are measured from the start of the object data that
                // follows the header, which is what /First points to.
                header.AppendFormat("{0} {1} ", objects[i].Number, data.Position);
                (objects[i] as PdfCosDictionaryContainer).SaveAsDirect(dataWriter, 0L);
                // The index within the stream sits in the low 8 bits, which is why a stream is
                // closed once 256 objects (indexes 0 to 255) are in it.
                writer.Offsets[objects[i].Number] = -((objectNumber << 8) + count);
                count++;

                // A stream is also closed after the last object, so an empty list produces no
                // object streams.
                if (count > 255 || i == objects.Count - 1)
                {
                    PdfCosStream objectStream = new PdfCosStream();
                    // Single-byte encoding makes the header's byte count equal its character
                    // count, so header.Length can serve as /First.
                    byte[] headerBytes = SingleByteEncoding.Shared.Encode(header.ToString());

                    PdfBlockStream compressedData = new PdfBlockStream();
                    BlockEncoderWriter compressor = new BlockEncoderWriter(compressedData);
                    compressor.Write(new MemoryStream(headerBytes));
                    // The header is compressed first, then the object data from its start, forming
                    // one Flate stream.
                    data.Position = 0L;
                    compressor.Write(data);
                    compressor.Finish();

                    objectStream.InternalStream = compressedData;
                    objectStream[PdfNames.Filter] = (PdfCosObject)PdfNames.FlateDecode;
                    objectStream[PdfNames.Type] = (PdfCosObject)PdfNames.ObjStm;
                    objectStream[PdfNames.N] = new PdfCosNumber((double)count);
                    objectStream[PdfNames.First] = new PdfCosNumber((double)header.Length);
                    // The object-stream number is assigned through the inner writer, using the
                    // same objectNumber already encoded into its objects' offset entries.
                    objectStream.AssignObjectNumber(dataWriter, objectNumber);
                    objectStreams.Add(objectStream);

                    // The buffer, count and header are reset so the next stream starts at offset 0
                    // and index 0.
                    data.SetLength(0L);
                    count = 0;
                    objectNumber = objectNumber + 1L;
                    header.Remove(0, header.Length);
                }
            }

            return objectStreams;
        }
    }
}
