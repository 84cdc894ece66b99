/*
 * Represents a PDF document built from a PdfFile, either empty or parsed from a stream or file.
 * Document-level parts are read from the catalog once, in Initialize, and kept in fields. Most of
 * them are written back only in PrepareSave, which Save calls before writing the file. Some
 * properties instead write to the catalog at once: PdfVersion, DisplayMode, PageLayout,
 * OpenAction, Language and the additional actions. The ID and NextSaveId values are shared between
 * Save, the security handler and the file writer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf
{
    /// <summary>
    /// A PDF document made of fixed pages: created empty, or loaded from a file, then edited and
    /// saved. The document-level parts (information, metadata, outline, structure tree, form ...)
    /// are kept in the catalog of the underlying PdfFile.
    /// </summary>
    public class PdfFixedDocument : PdfDocument
    {
        /// <summary>
        /// Holds the catalog, the document information and the parser. Every catalog read and write
        /// in this class goes through it.
        /// </summary>
        private PdfFile file;
        private PdfPageCollection pages;
        private PdfDocumentInformation documentInformation;
        private PdfXmpMetadata xmpMetadata;
        private PdfStructureTree structureTree;
        private PdfOptionalContentProperties optionalContentProperties;
        private PdfForm form;
        private PdfOutlineItemCollection outline;
        private PdfNamedDestinationCollection namedDestinations;
        private PdfMarkInformation markInformation;
        private PdfViewerPreferences viewerPreferences;
        private PdfVersionExtension versionExtension;
        private PdfOutputIntentCollection outputIntents;
        private PdfPageLabelingRangeCollection pageLabelingRanges;
        private PdfJavaScriptBlockCollection javaScriptBlocks;
        private PdfDocumentFileAttachmentCollection fileAttachments;
        private PdfAction openAction;
        /// <summary>
        /// Maps each structure element dictionary to its wrapper, so that one dictionary maps to
        /// only one PdfStructureElement. Exposed through StructureElements.
        /// </summary>
        private Dictionary<PdfCosDictionary, PdfStructureElement> structureElements = new Dictionary<PdfCosDictionary, PdfStructureElement>();
        private SaveContext pageSaveContext;
        /// <summary>
        /// Stays null until ID is first read. After that, every save of this instance uses the same
        /// 16 bytes.
        /// </summary>
        private byte[] id;
        /// <summary>
        /// Zero means Save picks a random id. Save resets it to 0 after reading it, so a value set
        /// here applies to one save only.
        /// </summary>
        private int nextSaveId;

        #region Constructors

        /// <summary>
        /// Initializes a new empty document.
        /// </summary>
        public PdfFixedDocument()
        {
            // The new PdfFile starts with a fresh catalog, so Initialize finds no optional entries
            // and leaves those fields null.
            file = new PdfFile();
            Initialize();
        }

        /// <summary>
        /// Loads a document from a stream.
        /// </summary>
        public PdfFixedDocument(Stream stream)
            : this(stream, null)
        {
        }

        /// <summary>
        /// Loads a document from a stream; password opens an encrypted file.
        /// </summary>
        public PdfFixedDocument(Stream stream, string password)
        {
            // A null password is passed through for files that are not encrypted.
            file = new PdfFile(stream, password, null);
            Initialize();
        }

        /// <summary>
        /// Loads a document from a file.
        /// </summary>
        public PdfFixedDocument(string fileName)
            : this(fileName, null)
        {
        }

        /// <summary>
        /// Loads a document from a file; password opens an encrypted file.
        /// </summary>
        public PdfFixedDocument(string fileName, string password)
        {
            // FileShare.Read lets other readers keep the file open. The using block closes the
            // stream before Initialize runs.
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                file = new PdfFile(stream, password, null);
            }
            Initialize();
        }

        /// <summary>
        /// Wraps the pages and the document-level parts present in the catalog.
        /// </summary>
        private void Initialize()
        {
            // Each optional part is wrapped only when its catalog entry has the expected COS type.
            // An entry of any other type leaves the field null, as if the entry were absent.
            CatalogDictionary catalog = file.Catalog;
            pages = new PdfPageCollection(this, false, true, true);
            if (file.DocumentInfo != null)
            {
                documentInformation = new PdfDocumentInformation(file.DocumentInfo);
            }
            PdfCosStream metadata = catalog[PdfNames.Metadata] as PdfCosStream;
            if (metadata != null)
            {
                xmpMetadata = new PdfXmpMetadata(metadata);
            }
            PdfCosDictionary structTreeRoot = catalog[PdfNames.StructTreeRoot] as PdfCosDictionary;
            if (structTreeRoot != null)
            {
                structureTree = new PdfStructureTree(structTreeRoot, this);
                // Set here as well because the StructureTree setter, which also links the tree, is
                // bypassed during loading.
                structureTree.Document = this;
            }
            PdfCosDictionary ocProperties = catalog[PdfNames.OCProperties] as PdfCosDictionary;
            if (ocProperties != null)
            {
                optionalContentProperties = new PdfOptionalContentProperties(ocProperties);
            }
            PdfCosDictionary markInfo = catalog["/MarkInfo"] as PdfCosDictionary;
            if (markInfo != null)
            {
                markInformation = new PdfMarkInformation(markInfo);
            }
            PdfCosDictionary preferences = catalog["/ViewerPreferences"] as PdfCosDictionary;
            if (preferences != null)
            {
                viewerPreferences = new PdfViewerPreferences(preferences);
            }
            PdfCosArray intents = catalog[PdfNames.OutputIntents] as PdfCosArray;
            if (intents != null)
            {
                outputIntents = new PdfOutputIntentCollection(intents);
            }
            openAction = PdfAction.CreateAction(catalog[PdfNames.OpenAction] as PdfCosDictionary);

            // The outline collection is always created, even when the catalog has no /Outlines.
            // This lets Outline and PrepareSave rely on it being non-null.
            outline = new PdfOutlineItemCollection();
            outline.Owner = this;
            PdfCosDictionary outlines = catalog["/Outlines"] as PdfCosDictionary;
            if (outlines != null)
            {
                AddOutlineItems(outlines[PdfNames.First] as PdfCosDictionary, outline);
            }

            form = new PdfForm(this, catalog);
            // Fields are loaded only when the file has a parser. For a new document the form is
            // wrapped over the catalog without loading.
            if (file.Parser != null)
            {
                form.LoadFields();
            }
        }

        /// <summary>
        /// Walks one level of the outline: node, then its /Next chain, recursing into each node's
        /// /First for the children. The visited set is new for each call, so it stops repeats
        /// within one sibling chain. Example: A has /Next B, and B has /Next A. Then A and B are
        /// added, the second A fails visited.Add, and the loop ends with two items.
        /// </summary>
        private static void AddOutlineItems(PdfCosDictionary node, PdfOutlineItemCollection items)
        {
            HashSet<PdfCosDictionary> visited = new HashSet<PdfCosDictionary>();
            while (node != null && visited.Add(node))
            {
                PdfOutlineItem item = new PdfOutlineItem(node);
                items.Add(item);
                AddOutlineItems(node[PdfNames.First] as PdfCosDictionary, item.Items);
                node = node[PdfNames.Next] as PdfCosDictionary;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the pages.
        /// </summary>
        public PdfPageCollection Pages
        {
            get
            {
                return pages;
            }
        }

        /// <summary>
        /// Gets or sets the document information; null when the document has none.
        /// </summary>
        public PdfDocumentInformation DocumentInformation
        {
            get
            {
                return documentInformation;
            }
            set
            {
                documentInformation = value;
            }
        }

        /// <summary>
        /// Gets or sets the XMP metadata; it is created on first use. When saved it is updated
        /// from the document information.
        /// </summary>
        public PdfXmpMetadata XmpMetadata
        {
            get
            {
                // Merely reading this property creates metadata. PrepareSave then writes /Metadata
                // at the next save, because it only checks that the field is non-null.
                if (xmpMetadata == null)
                {
                    xmpMetadata = new PdfXmpMetadata();
                }
                return xmpMetadata;
            }
            set
            {
                xmpMetadata = value;
            }
        }

        /// <summary>
        /// Gets or sets the logical structure (tagging) of the document.
        /// </summary>
        public PdfStructureTree StructureTree
        {
            get
            {
                return structureTree;
            }
            set
            {
                structureTree = value;
                // Links the new tree to this document. Setting null leaves a previous tree's
                // Document untouched.
                if (value != null)
                {
                    value.Document = this;
                }
            }
        }

        /// <summary>
        /// Gets or sets the optional content (layers) of the document.
        /// </summary>
        public PdfOptionalContentProperties OptionalContentProperties
        {
            get
            {
                return optionalContentProperties;
            }
            set
            {
                optionalContentProperties = value;
            }
        }

        /// <summary>
        /// Gets the interactive form.
        /// </summary>
        public PdfForm Form
        {
            get
            {
                return form;
            }
        }

        /// <summary>
        /// Gets the outline (bookmarks).
        /// </summary>
        public PdfOutlineItemCollection Outline
        {
            get
            {
                return outline;
            }
        }

        /// <summary>
        /// Gets the named destinations.
        /// </summary>
        public PdfNamedDestinationCollection NamedDestinations
        {
            get
            {
                if (namedDestinations == null)
                {
                    // Built over the catalog on first use, so it sees the document's existing
                    // named destinations.
                    namedDestinations = new PdfNamedDestinationCollection(file.Catalog, false);
                }
                return namedDestinations;
            }
        }

        public PdfMarkInformation MarkInformation
        {
            get
            {
                return markInformation;
            }
            set
            {
                markInformation = value;
            }
        }

        public PdfViewerPreferences ViewerPreferences
        {
            get
            {
                return viewerPreferences;
            }
            set
            {
                viewerPreferences = value;
            }
        }

        public PdfVersionExtension VersionExtension
        {
            get
            {
                return versionExtension;
            }
            set
            {
                versionExtension = value;
            }
        }

        public PdfOutputIntentCollection OutputIntents
        {
            get
            {
                // An empty collection created here is not written. PrepareSave drops
                // /OutputIntents while Count is 0.
                if (outputIntents == null)
                {
                    outputIntents = new PdfOutputIntentCollection();
                }
                return outputIntents;
            }
            set
            {
                outputIntents = value;
            }
        }

        public PdfPageLabelingRangeCollection PageLabelingRanges
        {
            get
            {
                if (pageLabelingRanges == null)
                {
                    pageLabelingRanges = new PdfPageLabelingRangeCollection();
                }
                return pageLabelingRanges;
            }
        }

        public PdfJavaScriptBlockCollection JavaScriptBlocks
        {
            get
            {
                if (javaScriptBlocks == null)
                {
                    javaScriptBlocks = new PdfJavaScriptBlockCollection(file.Catalog);
                }
                return javaScriptBlocks;
            }
        }

        public PdfDocumentFileAttachmentCollection FileAttachments
        {
            get
            {
                if (fileAttachments == null)
                {
                    fileAttachments = new PdfDocumentFileAttachmentCollection(file.Catalog);
                }
                return fileAttachments;
            }
        }

        /// <summary>
        /// Gets or sets the version written in the header and the catalog.
        /// </summary>
        public PdfVersion PdfVersion
        {
            get
            {
                // The catalog stores the version as a name with its leading slash, so "/1.4" maps
                // to Version14. A missing entry reads as "" and gives Unknown, as does any
                // unlisted value.
                switch (file.Catalog.GetKeyValueAsString(PdfNames.Version, ""))
                {
                    case "/1.0": return PdfVersion.Version10;
                    case "/1.1": return PdfVersion.Version11;
                    case "/1.2": return PdfVersion.Version12;
                    case "/1.3": return PdfVersion.Version13;
                    case "/1.4": return PdfVersion.Version14;
                    case "/1.5": return PdfVersion.Version15;
                    case "/1.6": return PdfVersion.Version16;
                    case "/1.7": return PdfVersion.Version17;
                    default: return PdfVersion.Unknown;
                }
            }
            set
            {
                // Unknown is ignored and leaves the current /Version entry as it is.
                if (value != PdfVersion.Unknown)
                {
                    // Takes the digits from the enum name. For example, Version17 gives "17",
                    // which is written as "/1.7". This relies on each member name being "Version"
                    // followed by two digits.
                    string digits = value.ToString().Substring("Version".Length);
                    file.Catalog[PdfNames.Version] = new PdfCosName("/" + digits[0] + "." + digits[1]);
                }
            }
        }

        /// <summary>
        /// Gets or sets how the viewer shows the document when it opens (/PageMode).
        /// </summary>
        public PdfDisplayMode DisplayMode
        {
            get
            {
                // The setter writes the enum member name with a leading slash. ParseEnum maps it
                // back, falling back to UseNone when the entry is missing.
                return PdfSyntaxHelper.ParseEnum(file.Catalog.GetKeyValueAsString("/PageMode", ""), PdfDisplayMode.UseNone);
            }
            set
            {
                file.Catalog["/PageMode"] = new PdfCosName("/" + value);
            }
        }

        /// <summary>
        /// Gets or sets the page layout the viewer uses when the document opens (/PageLayout).
        /// </summary>
        public PdfPageLayout PageLayout
        {
            get
            {
                // Same scheme as DisplayMode, with SinglePage as the fallback when /PageLayout is
                // missing.
                return PdfSyntaxHelper.ParseEnum(file.Catalog.GetKeyValueAsString("/PageLayout", ""), PdfPageLayout.SinglePage);
            }
            set
            {
                file.Catalog["/PageLayout"] = new PdfCosName("/" + value);
            }
        }

        /// <summary>
        /// Gets or sets the action run when the document opens.
        /// </summary>
        public PdfAction OpenAction
        {
            get
            {
                return openAction;
            }
            set
            {
                openAction = value;
                // Unlike most parts, the open action goes into the catalog at once, not in
                // PrepareSave. A null value stores null for /OpenAction.
                file.Catalog[PdfNames.OpenAction] = value != null ? value.CosAction : null;
            }
        }

        public PdfJavaScriptAction BeforeCloseAction
        {
            // Each trigger is one key of the catalog's /AA dictionary. GetAdditionalAction and
            // SetAdditionalAction handle the lookup and creation.
            get { return GetAdditionalAction("/WC"); }
            set { SetAdditionalAction("/WC", value); }
        }

        public PdfJavaScriptAction BeforeSaveAction
        {
            get { return GetAdditionalAction("/WS"); }
            set { SetAdditionalAction("/WS", value); }
        }

        public PdfJavaScriptAction AfterSaveAction
        {
            get { return GetAdditionalAction("/DS"); }
            set { SetAdditionalAction("/DS", value); }
        }

        public PdfJavaScriptAction BeforePrintAction
        {
            get { return GetAdditionalAction("/WP"); }
            set { SetAdditionalAction("/WP", value); }
        }

        public PdfJavaScriptAction AfterPrintAction
        {
            get { return GetAdditionalAction("/DP"); }
            set { SetAdditionalAction("/DP", value); }
        }

        /// <summary>
        /// Gets or sets the natural language of the document (/Lang).
        /// </summary>
        public override string Language
        {
            get
            {
                // Reads /Lang as text from the catalog each time; nothing is cached.
                return file.Catalog.FetchText(PdfNames.Lang);
            }
            set
            {
                file.Catalog[PdfNames.Lang] = value != null ? new PdfCosString(value) : null;
            }
        }

        /// <summary>
        /// The catalog.
        /// </summary>
        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return file.Catalog;
            }
        }

        /// <summary>
        /// The underlying file.
        /// </summary>
        internal PdfFile File
        {
            get
            {
                return file;
            }
        }

        /// <summary>
        /// The save context of a page-by-page save; null when none is running.
        /// </summary>
        internal SaveContext PageSaveContext
        {
            get
            {
                return pageSaveContext;
            }
        }

        /// <summary>
        /// The structure elements of the document by their dictionaries.
        /// </summary>
        internal Dictionary<PdfCosDictionary, PdfStructureElement> StructureElements
        {
            get
            {
                return structureElements;
            }
        }

        /// <summary>
        /// The file identifier written in the trailer; made on first use.
        /// </summary>
        internal byte[] ID
        {
            get
            {
                if (id == null)
                {
                    // Made lazily, so a document that is never saved or encrypted never draws
                    // random bytes.
                    id = RandomNumberGenerator.GetBytes(16);
                }
                return id;
            }
        }

        /// <summary>
        /// The save id the next save uses, so that work done by ConnectRegistry with that id
        /// (such as font embedding) is not repeated; 0 lets the save choose one.
        /// </summary>
        internal int NextSaveId
        {
            get
            {
                return nextSaveId;
            }
            set
            {
                nextSaveId = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns null when /AA or the key is missing. It also returns null when the stored action
        /// is not a JavaScript action, because of the as cast.
        /// </summary>
        private PdfJavaScriptAction GetAdditionalAction(string key)
        {
            PdfCosDictionary additionalActions = file.Catalog[PdfNames.AA] as PdfCosDictionary;
            PdfCosDictionary action = additionalActions != null ? additionalActions[key] as PdfCosDictionary : null;
            return PdfAction.CreateAction(action) as PdfJavaScriptAction;
        }

        private void SetAdditionalAction(string key, PdfJavaScriptAction action)
        {
            // A new /AA dictionary is created only to store a non-null action. Clearing a trigger
            // when no /AA exists returns early, so no empty dictionary is added to the catalog.
            PdfCosDictionary additionalActions = file.Catalog[PdfNames.AA] as PdfCosDictionary;
            if (additionalActions == null)
            {
                if (action == null)
                {
                    return;
                }
                additionalActions = new PdfCosDictionary();
                file.Catalog[PdfNames.AA] = additionalActions;
            }
            // With an existing /AA, a null action stores null under the key.
            additionalActions[key] = action != null ? action.CosAction : null;
        }

        /// <summary>
        /// Prepares the document for a save with the given id: the pages embed their fonts, the
        /// structure tree gets its parent tree, and the catalog gets the document-level parts.
        /// </summary>
        internal void PrepareSave(int saveId)
        {
            // Fonts are embedded per page under saveId before anything else is written. Work
            // already done for that id is not redone when NextSaveId carries the same id into the
            // next save.
            for (int i = 0; i < pages.Count; i++)
            {
                pages[i].EmbedFonts(saveId);
            }

            CatalogDictionary catalog = file.Catalog;
            if (structureTree != null)
            {
                // Builds the tree's own dictionaries, such as its parent tree, before the root
                // dictionary is stored in the catalog below.
                structureTree.Save();
            }
            // These entries are rewritten from the fields on every save. Setting a property to
            // null therefore removes its entry at the next save.
            catalog[PdfNames.StructTreeRoot] = structureTree != null ? structureTree.CosDictionary : null;
            catalog[PdfNames.OCProperties] = optionalContentProperties != null ? optionalContentProperties.CosOCProperties : null;
            catalog["/MarkInfo"] = markInformation != null ? markInformation.CosDictionary : null;
            catalog["/ViewerPreferences"] = viewerPreferences != null ? viewerPreferences.CosDictionary : null;
            catalog[PdfNames.OutputIntents] = (outputIntents != null && outputIntents.Count > 0) ? outputIntents.CosArray : null;
            // The /Extensions dictionary is keyed by the extension's developer id and rebuilt from
            // scratch. It holds only this one extension.
            if (versionExtension != null)
            {
                PdfCosDictionary extensions = new PdfCosDictionary();
                extensions[versionExtension.ExtensionDeveloperID] = versionExtension.CosDictionary;
                catalog["/Extensions"] = extensions;
            }

            // An existing /Outlines container from the loaded file is reused, so its object is
            // kept, and only its links and count are rebuilt.
            PdfCosDictionaryContainer outlines = catalog["/Outlines"] as PdfCosDictionaryContainer;
            if (outline.Count > 0)
            {
                if (outlines == null)
                {
                    outlines = new PdfCosDictionaryContainer();
                    outlines[PdfNames.Type] = new PdfCosName("/Outlines");
                    catalog["/Outlines"] = outlines;
                }
                // Build links the top-level items and returns the number of items at all levels.
                // Example: two top items, the first with one child. The child returns 1, the first
                // item returns 1 + 1 = 2 and the second returns 1, so /Count is 3. The first item
                // also gets /Count 1.
                outlines[PdfNames.Count] = new PdfCosNumber(outline.Build(outlines));
            }
            else
            {
                // With no outline items, /Outlines is removed, so no empty outline root is
                // written.
                catalog["/Outlines"] = null;
            }

            // Replaces the file's information dictionary with the current wrapper's container. A
            // null DocumentInformation drops the information dictionary.
            file.DocumentInfo = documentInformation != null ? documentInformation.Container : null;
            if (xmpMetadata != null)
            {
                // The XMP packet is refreshed from the document information before being stored,
                // using an empty information object when there is none.
                xmpMetadata.Update(documentInformation ?? new PdfDocumentInformation());
                catalog[PdfNames.Metadata] = xmpMetadata.Data;
            }
        }

        /// <summary>
        /// Saves the document; with a security handler the file is encrypted for it.
        /// </summary>
        public override void Save(Stream stream, PdfSecurityHandler securityHandler, bool enableObjectCompression)
        {
            // Random.Next with these bounds gives a value from 1 to int.MaxValue - 1. It is never
            // 0, which NextSaveId reserves for "choose one".
            int saveId = nextSaveId != 0 ? nextSaveId : file.CreateRandom().Next(1, int.MaxValue);
            // Reset before PrepareSave runs, so an exception during the save still leaves the next
            // save to pick its own id.
            nextSaveId = 0;
            PrepareSave(saveId);

            if (securityHandler != null)
            {
                // The handler gets the same identifier that WriteFullFile writes into the trailer,
                // and it gets it before Initialize.
                securityHandler.DocumentId = ID;
                securityHandler.Initialize();
            }
            file.WriteFullFile(stream, ID, securityHandler, enableObjectCompression, saveId);
        }

        #endregion
    }
}
