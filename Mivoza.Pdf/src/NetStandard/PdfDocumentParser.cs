/*
 * Reads the structure of a PDF file and loads its objects on demand. TryReadXref, or RecoverXref
 * when that fails, fills xrefEntries, an array indexed by object number whose entries cache loaded
 * objects, and the trailers list, whose first element is consulted for /Root, /Encrypt, /ID and
 * /Info. InitializeSecurity comes next so later reads use the right handler, then LoadCatalog and
 * LoadPagesRoot, on which the page, outline and name-tree loaders depend. Every load goes through
 * LoadObject, which seeks the single reader and parses into the single buffer, so all methods
 * share that stream position and scratch space.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Core.Security;

namespace Mivoza.Pdf.NetStandard
{
    internal class PdfDocumentParser
    {
        /// <summary>
        /// Every seek in this class goes through reader, and parser reads from the same reader, so
        /// a seek decides what the next parse call sees.
        /// </summary>
        private BufferedReadStream reader;
        private PdfCosParser parser;
        private PdfSecurityHandler securityHandler;
        private string version;
        private long startXrefOffset;
        /// <summary>
        /// Set by the first xref section read, which in a normal chain is the one startxref points
        /// to; later sections leave usesXrefStreams as it is.
        /// </summary>
        private bool xrefFormatDetected;
        private bool usesXrefStreams;
        /// <summary>
        /// Holds the startxref section's trailer first, then those of its /XRefStm and /Prev
        /// sections; RecoverXref inserts at the front instead.
        /// </summary>
        private List<PdfCosStream> trailers;
        private CatalogDictionary catalog;
        private PdfCosDictionary optionalContent;
        private PdfCosDictionary acroForm;
        private PdfCosDictionaryContainer documentInfo;
        /// <summary>
        /// Scratch space handed to every token read and parse; each call overwrites it, so nothing
        /// read into it survives the next parse.
        /// </summary>
        private byte[] buffer = new byte[5242880];
        /// <summary>
        /// Indexed by object number. ReferencedObject caches the loaded object, and a null slot
        /// means no entry was found for that number.
        /// </summary>
        private PdfXrefEntry[] xrefEntries;
        private List<PdfCosDictionaryContainer> pages;
        /// <summary>
        /// OriginalObjectNumber of each leaf page in page-tree order, filled by ResolvePageTree and
        /// LoadPageTree and searched by GetPageIndex.
        /// </summary>
        private List<long> pageObjectNumbers;
        /// <summary>
        /// Taken from the root /Count by LoadPagesRoot; LoadPage, CopyPage and FindPage reject
        /// numbers outside 0 to pageCount - 1.
        /// </summary>
        private int pageCount;
        internal PdfDocumentParser(Stream stream)
        {
            reader = new BufferedReadStream(stream);
            parser = new PdfCosParser(reader);
            trailers = new List<PdfCosStream>();
            pages = new List<PdfCosDictionaryContainer>();
            pageObjectNumbers = new List<long>();
        }

        internal void InitializeSecurity(string password)
        {
            if (trailers.Count == 0)
            {
                throw new PdfInvalidDataException("PDF file does not contain any trailer objects.");
            }
            PdfCosDictionary encrypt = null;
            // The pass-through handler is in place while the encryption dictionary is loaded,
            // since the encryption dictionary's own strings are not encrypted. Without an /Encrypt
            // entry it stays the document's handler.
            securityHandler = new PassThroughSecurityHandler();
            PdfCosIndirectReference encryptReference = trailers[0]["/Encrypt"] as PdfCosIndirectReference;
            if (encryptReference != null)
            {
                // /Encrypt may be indirect or a direct dictionary in the trailer; both forms are
                // accepted.
                encrypt = LoadObject(encryptReference, securityHandler) as PdfCosDictionary;
            }
            else
            {
                encrypt = trailers[0]["/Encrypt"] as PdfCosDictionary;
            }
            if (encrypt != null)
            {
                // References inside the encryption dictionary are loaded through the same
                // pass-through handler.
                ResolveReferences(encrypt, false, true);
                byte[] documentId = null;
                // /ID is optional here; without it the handler is created with a null document id.
                PdfCosArray ids = trailers[0]["/ID"] as PdfCosArray;
                if (ids != null)
                {
                    documentId = (ids[0] as PdfCosString).BinaryValue;
                }
                securityHandler = PdfStandardSecurityHandler.CreateSecurityHandler(encrypt, documentId, password);
                // The handler is given to the parser as well as kept in securityHandler, which
                // LoadObject passes on when it reads stream data.
                parser.SecurityHandler = securityHandler;
            }
        }

        internal bool CheckPassword(string password, int check)
        {
            bool result = true;
            // Returns true for an unencrypted file or for a check value other than 1 or 2; 1 tests
            // the password as the user password and 2 as the owner password. The call replaces
            // securityHandler as a side effect.
            securityHandler = new PassThroughSecurityHandler();
            PdfCosIndirectReference encryptReference = trailers[0]["/Encrypt"] as PdfCosIndirectReference;
            if (encryptReference != null)
            {
                PdfCosDictionaryContainer encrypt = LoadObject(encryptReference, securityHandler) as PdfCosDictionaryContainer;
                if (encrypt != null)
                {
                    ResolveReferences(encrypt, false, true);
                    // Unlike InitializeSecurity, this path reads /ID unconditionally, so it needs
                    // an /ID array whose first element is a string. It also looks only at an
                    // indirect /Encrypt.
                    byte[] documentId = ((trailers[0]["/ID"] as PdfCosArray)[0] as PdfCosString)
                        .BinaryValue;
                    byte[] checkData = null;
                    byte[] checkSalt = null;
                    byte[] ownerData = null;
                    byte[] userData = null;
                    byte[] keyData = null;
                    securityHandler = PdfStandardSecurityHandler.CreateSecurityProvider(encrypt,
                        documentId, password, out checkData, out checkSalt, out
                        ownerData, out userData, out keyData);
                    switch (check)
                    {
                        case 1:
                            result = (securityHandler as PdfStandardSecurityHandler).IsUserPassword(
                                checkData, checkSalt);
                            break;
                        case 2:
                            result = (securityHandler as PdfStandardSecurityHandler).IsOwnerPassword(
                                checkSalt, checkData);
                            break;
                    }
                }
            }
            return result;
        }

        internal void LoadCatalog()
        {
            // Needs the trailer from TryReadXref or RecoverXref, and the handler from
            // InitializeSecurity.
            PdfCosIndirectReference rootReference = trailers[0]["/Root"] as
                PdfCosIndirectReference;
            if (rootReference == null)
            {
                throw new PdfInvalidDataException("Root entry is missing in file trailer.");
            }
            PdfCosDictionaryContainer root = LoadObject(rootReference, securityHandler)
                as PdfCosDictionaryContainer;
            if (root == null)
            {
                throw new PdfInvalidDataException("Root object is missing in Pdf file.");
            }
            // The root is wrapped in a CatalogDictionary that carries the root's object number.
            catalog = new CatalogDictionary(root);
            catalog.LoadedObjectNumber = root.LoadedObjectNumber;
            catalog.OriginalObjectNumber = root.LoadedObjectNumber;
            // Storing the wrapper in the root's xref entry makes any later LoadObject of that
            // number return this same instance.
            xrefEntries[root.LoadedObjectNumber].ReferencedObject = catalog;
        }

        internal void LoadOptionalContent()
        {
            // Loads /OCProperties, then one level at a time its /D configuration and that
            // configuration's /ON, /OFF and /Locked arrays. Each loaded object below is written
            // back in place of its reference, so later code finds direct objects. The
            // /OCProperties object itself is kept only in optionalContent.
            optionalContent = catalog["/OCProperties"] as PdfCosDictionary;
            if (optionalContent == null)
            {
                PdfCosIndirectReference optionalContentReference = catalog["/OCProperties"]
                    as PdfCosIndirectReference;
                if (optionalContentReference != null)
                {
                    optionalContent = LoadObject(optionalContentReference, securityHandler) as PdfCosDictionary;
                }
            }
            if (optionalContent != null)
            {
                PdfCosDictionary defaults = optionalContent["/D"] as PdfCosDictionary;
                if (defaults == null)
                {
                    PdfCosIndirectReference defaultsReference = optionalContent["/D"] as
                        PdfCosIndirectReference;
                    if (defaultsReference != null)
                    {
                        defaults = LoadObject(defaultsReference, securityHandler) as
                            PdfCosDictionary;
                        if (defaults != null)
                        {
                            optionalContent["/D"] = defaults;
                        }
                    }
                }
                if (defaults != null)
                {
                    PdfCosArray onArray = defaults["/ON"] as PdfCosArray;
                    PdfCosIndirectReference onReference;
                    if (onArray == null)
                    {
                        onReference = defaults["/ON"] as PdfCosIndirectReference;
                        if (onReference != null)
                        {
                            onArray = LoadObject(onReference, securityHandler) as
                                PdfCosArray;
                            if (onArray != null)
                            {
                                defaults["/ON"] = onArray;
                            }
                        }
                    }
                    PdfCosArray offArray = defaults["/OFF"] as PdfCosArray;
                    PdfCosIndirectReference offReference;
                    if (offArray == null)
                    {
                        offReference = defaults["/OFF"] as PdfCosIndirectReference;
                        if (offReference != null)
                        {
                            offArray = LoadObject(offReference, securityHandler) as
                                PdfCosArray;
                            if (offArray != null)
                            {
                                defaults["/OFF"] = offArray;
                            }
                        }
                    }
                    PdfCosArray lockedArray = defaults["/Locked"] as PdfCosArray;
                    if (lockedArray == null)
                    {
                        PdfCosIndirectReference lockedReference = defaults["/Locked"] as
                            PdfCosIndirectReference;
                        if (lockedReference != null)
                        {
                            lockedArray = LoadObject(lockedReference, securityHandler) as
                                PdfCosArray;
                            if (lockedArray != null)
                            {
                                defaults["/Locked"] = lockedArray;
                            }
                        }
                    }
                }
            }
        }

        internal void LoadAcroForm()
        {
            // Same one-level pattern for the form dictionary. /AcroForm is kept in acroForm, and
            // its /DR resources and their /Font dictionary are written back in place.
            acroForm = catalog["/AcroForm"] as PdfCosDictionary;
            if (acroForm == null)
            {
                PdfCosIndirectReference acroFormReference = catalog["/AcroForm"] as
                    PdfCosIndirectReference;
                if (acroFormReference != null)
                {
                    acroForm = LoadObject(acroFormReference, securityHandler) as
                        PdfCosDictionary;
                }
            }
            if (acroForm != null)
            {
                PdfCosDictionary resources = acroForm["/DR"] as PdfCosDictionary;
                if (resources == null)
                {
                    PdfCosIndirectReference resourcesReference = acroForm["/DR"] as
                        PdfCosIndirectReference;
                    if (resourcesReference != null)
                    {
                        resources = LoadObject(resourcesReference, securityHandler) as
                            PdfCosDictionary;
                        if (resources != null)
                        {
                            acroForm["/DR"] = resources;
                        }
                    }
                }
                if (resources != null)
                {
                    PdfCosDictionary fonts = resources["/Font"] as PdfCosDictionary;
                    if (fonts == null)
                    {
                        PdfCosIndirectReference fontsReference = resources["/Font"] as
                            PdfCosIndirectReference;
                        if (fontsReference != null)
                        {
                            fonts = LoadObject(fontsReference, securityHandler) as
                                PdfCosDictionary;
                            if (fonts != null)
                            {
                                resources["/Font"] = fonts;
                            }
                        }
                    }
                    if (fonts != null)
                    {
                        // Every reference inside the font dictionary is loaded, without detaching.
                        ResolveReferences(fonts, false, true);
                    }
                }
            }
        }

        internal void LoadDocumentInfo()
        {
            // Only an indirect /Info is loaded; a direct dictionary or a missing entry leaves
            // documentInfo null.
            PdfCosIndirectReference infoReference = trailers[0]["/Info"] as
                PdfCosIndirectReference;
            if (infoReference != null)
            {
                documentInfo = LoadObject(infoReference, securityHandler) as
                    PdfCosDictionaryContainer;
            }
        }

        internal void LoadPages()
        {
            // Requires catalog /Pages to hold a dictionary already, as LoadPagesRoot leaves it.
            PdfCosDictionary pagesRoot = catalog["/Pages"] as PdfCosDictionary;
            // CollectPages replaces kid references with loaded dictionaries along branches whose
            // /Count differs from their kid count.
            CollectPages(pagesRoot);
            // The pages CollectPages gathered are discarded; ResolvePageTree rebuilds the list in
            // tree order and fills pageObjectNumbers alongside it.
            pages.Clear();
            ResolvePageTree(pagesRoot);
        }

        internal PdfCosDictionary LoadPagesRoot()
        {
            // /Pages must be an indirect reference; a direct dictionary here raises the same error
            // as a missing entry.
            PdfCosIndirectReference pagesReference = catalog["/Pages"] as PdfCosIndirectReference;
            if (pagesReference == null)
            {
                throw new PdfInvalidDataException("Pages entry is missing in document catalog.");
            }
            PdfCosDictionaryContainer pagesRoot = null;
            PdfCosObject pagesObject = LoadObject(pagesReference, securityHandler);
            if ((pagesObject == null) || ((pagesObject.Type != PdfCosObjectType.Dictionary) &&
                (pagesObject.Type != PdfCosObjectType.Cos)))
            {
                throw new PdfInvalidDataException("Pages object is missing in Pdf file.");
            }
            if (pagesObject.Type == PdfCosObjectType.Dictionary)
            {
                // A plain dictionary is wrapped so the root carries its object number, as objects
                // loaded as containers do.
                pagesRoot = new PdfCosDictionaryContainer(pagesObject
                    as PdfCosDictionary);
                pagesRoot.LoadedObjectNumber = pagesReference.ObjectNumber;
                pagesRoot.OriginalObjectNumber = pagesReference.ObjectNumber;
            }
            else
            {
                pagesRoot = pagesObject as PdfCosDictionaryContainer;
            }
            // The loaded root replaces the reference in the catalog; FindPage, LoadPages and the
            // page loaders read it from there.
            catalog["/Pages"] = pagesRoot;
            if (pagesRoot["/Count"] != null)
            {
                // An indirect /Count is loaded and stored back so GetInt below can read it.
                if (pagesRoot["/Count"].Type == PdfCosObjectType.IndirectReference)
                {
                    PdfCosObject count = LoadObject(pagesRoot["/Count"]
                        as PdfCosIndirectReference, securityHandler);
                    pagesRoot["/Count"] = count;
                }
            }
            // A missing or unreadable /Count gives 0, which makes every page number out of range
            // for LoadPage and FindPage.
            pageCount = pagesRoot.GetInt("/Count", 0);
            return pagesRoot;
        }

        private void CollectPages(PdfCosDictionary node)
        {
            // /Visited is a temporary marker that stops the walk from entering a node twice when
            // the tree has a cycle; it is removed before returning.
            if (node["/Visited"] != null)
            {
                return;
            }
            node["/Visited"] = PdfCosNull.Instance;
            PdfCosArray kids = node["/Kids"] as PdfCosArray;
            PdfCosIndirectReference kidsReference;
            if (kids == null)
            {
                kidsReference = node["/Kids"] as PdfCosIndirectReference;
                if (kidsReference != null)
                {
                    kids = LoadObject(kidsReference, securityHandler) as PdfCosArray;
                }
            }
            int count = node.GetInt("/Count", 0);
            if (kids != null)
            {
                // /Count counts leaf pages, not kids, so a node whose kid count differs from it is
                // treated as an inner node, and its kids are loaded and walked. When the two are
                // equal, the kids are taken as pages. Example: a node with two kids holding three
                // pages each has /Count 6, so it recurses; a node with three pages has /Count 3,
                // so they are collected.
                if (kids.Length != count)
                {
                    for (int i = 0; i < kids.Length; i++)
                    {
                        PdfCosIndirectReference kidReference = kids[i]
                            as PdfCosIndirectReference;
                        if (kidReference != null)
                        {
                            PdfCosDictionary kid = LoadObject(kidReference,
                                securityHandler) as PdfCosDictionary;
                            if (kid != null)
                            {
                                kids[i] = kid;
                                CollectPages(kid);
                            }
                        }
                    }
                    // Loading kids into the array is not counted as an edit.
                    kids.IsModified = false;
                }
                else
                {
                    for (int i = 0; i < kids.Length; i++)
                    {
                        // In the equal-count branch nothing is loaded: only kids that are already
                        // dictionaries are added, and references are passed over.
                        PdfCosDictionary kid = kids[i] as PdfCosDictionary;
                        if (kid != null)
                        {
                            PdfCosDictionaryContainer page = kid
                                as PdfCosDictionaryContainer;
                            if (page == null)
                            {
                                page = new PdfCosDictionaryContainer(kid);
                            }
                            pages.Add(page);
                        }
                    }
                }
            }
            node.RemoveKey("/Visited");
            // Same reset for the node, whose only change was the marker added and removed.
            node.IsModified = false;
        }

        internal void ResolvePageTree(PdfCosDictionary node)
        {
            if (node["/Visited"] != null)
            {
                return;
            }
            // Becomes the node's IsModified at the end; it is true only when a leaf was swapped
            // into its parent's /Kids.
            bool replaced = false;
            node["/Visited"] = PdfCosNull.Instance;
            PdfCosArray kids = node["/Kids"] as PdfCosArray;
            PdfCosIndirectReference kidsReference;
            if (kids == null)
            {
                kidsReference = node["/Kids"] as PdfCosIndirectReference;
                if (kidsReference != null)
                {
                    kids = LoadObject(kidsReference, securityHandler) as PdfCosArray;
                }
            }
            PdfCosIndirectReference parentReference = node["/Parent"] as PdfCosIndirectReference;
            if (parentReference != null)
            {
                // The parent is loaded in place so that, for a leaf, the lookup of its parent's
                // /Kids below finds a dictionary.
                node["/Parent"] = LoadObject(parentReference, securityHandler);
            }
            if (kids != null)
            {
                for (int i = 0; i < kids.Length; i++)
                {
                    // Each kid ends as a loaded dictionary in the array, or is removed when it
                    // cannot be loaded.
                    PdfCosDictionary kid = kids[i] as PdfCosDictionary;
                    if (kid == null)
                    {
                        PdfCosIndirectReference kidReference = kids[i] as
                            PdfCosIndirectReference;
                        if (kidReference != null)
                        {
                            kid = LoadObject(kidReference, securityHandler) as
                                PdfCosDictionary;
                        }
                    }
                    if (kid != null)
                    {
                        kids[i] = kid;
                        ResolvePageTree(kid);
                    }
                    else
                    {
                        // i is stepped back so the kid that moved into this index is not skipped.
                        kids.RemoveAt(i);
                        i--;
                        PdfCosDictionary ancestor = node;
                        PdfCosDictionary parent = node;
                        // Every ancestor's nonzero /Count is lowered by one. Parents are followed
                        // whether they are direct or still referenced, up to a node with no
                        // /Parent. Example: removing a page under a node with /Count 5 whose
                        // parent is the root with /Count 20 leaves 4 and 19.
                        while (ancestor != null)
                        {
                            int count = ancestor.GetInt("/Count", 0);
                            if (count != 0)
                            {
                                count--;
                                ancestor["/Count"] = new PdfCosNumber((double)count);
                            }
                            parent = ancestor["/Parent"] as PdfCosDictionary;
                            if (parent == null)
                            {
                                PdfCosIndirectReference ancestorParentReference = ancestor
                                    ["/Parent"] as PdfCosIndirectReference;
                                if (ancestorParentReference != null)
                                {
                                    parent = LoadObject(ancestorParentReference, securityHandler)
                                        as PdfCosDictionary;
                                }
                            }
                            ancestor = parent;
                        }
                    }
                }
                kids.IsModified = false;
            }
            else
            {
                // A node without a /Kids array is a leaf page. If it is not yet a container, it is
                // wrapped, and the wrapper takes the node's place in its parent's /Kids, so the
                // tree and the pages list hold the same object.
                PdfCosDictionaryContainer page = node as PdfCosDictionaryContainer;
                if (page == null)
                {
                    page = new PdfCosDictionaryContainer(node);
                    PdfCosDictionaryContainer pageParent = page["/Parent"]
                        as PdfCosDictionaryContainer;
                    if (pageParent != null)
                    {
                        PdfCosArray siblings = pageParent["/Kids"] as PdfCosArray;
                        if (siblings != null)
                        {
                            int position = siblings.IndexOf(node);
                            if (position != -1)
                            {
                                siblings[position] = page;
                                // The marker set on node at the top is cleared on the wrapper
                                // here; node's own marker is cleared after this branch.
                                page.RemoveKey("/Visited");
                                replaced = true;
                            }
                        }
                    }
                }
                // pages and pageObjectNumbers grow together, one entry per leaf, in depth-first
                // order.
                pages.Add(page);
                if (page != null)
                {
                    pageObjectNumbers.Add(page.OriginalObjectNumber);
                }
            }
            node.RemoveKey("/Visited");
            node.IsModified = replaced;
        }

        internal void LoadPageTreeFromCatalog()
        {
            PdfCosDictionary pagesRoot = catalog["/Pages"] as PdfCosDictionary;
            LoadPageTree(pagesRoot);
        }

        private void LoadPageTree(PdfCosDictionary node)
        {
            if (node["/Visited"] != null)
            {
                return;
            }
            node["/Visited"] = PdfCosNull.Instance;
            PdfCosArray kids = node["/Kids"] as PdfCosArray;
            if (kids == null)
            {
                PdfCosIndirectReference kidsReference = node["/Kids"] as
                    PdfCosIndirectReference;
                if (kidsReference != null)
                {
                    kids = LoadObject(kidsReference, securityHandler) as PdfCosArray;
                }
            }
            if (kids != null)
            {
                for (int i = 0; i < kids.Length; i++)
                {
                    PdfCosDictionary kid = kids[i]
                        as PdfCosDictionary;
                    if (kid == null)
                    {
                        PdfCosIndirectReference kidReference = kids[i]
                            as PdfCosIndirectReference;
                        if (kidReference != null)
                        {
                            kid = LoadObject(kidReference, securityHandler) as
                                PdfCosDictionary;
                        }
                    }
                    if (kid != null)
                    {
                        kids[i] = kid;
                        // Kids are handed to ResolvePageTree, so their leaves are recorded there;
                        // this method records a leaf itself only when node has no /Kids.
                        ResolvePageTree(kid);
                    }
                }
                kids.IsModified = false;
            }
            else
            {
                // The leaf here is cast to a container, so node must be a
                // PdfCosDictionaryContainer when it has no /Kids.
                pageObjectNumbers.Add((node as PdfCosDictionaryContainer).OriginalObjectNumber);
            }
            node.RemoveKey("/Visited");
            node.IsModified = false;
        }

        internal void LoadAllObjects()
        {
            // Visits every entry that exists but has nothing cached, in object-number order.
            for (int i = 0; i < xrefEntries.Length; i++)
            {
                if ((xrefEntries[i] != null) &&
                    (xrefEntries[i].ReferencedObject == null))
                {
                    switch (xrefEntries[i].Type)
                    {
                        // For an 'n' entry the object is parsed at its file offset. Stream data is
                        // read here only when the stream has a data offset, has no data yet and
                        // its /Length is indirect; any other stream is left as parsed.
                        case 'n':
                            reader.Seek(xrefEntries[i].Offset, SeekOrigin.Begin);
                            xrefEntries[i].ReferencedObject =
                                parser.ResolveCosObject(buffer, true, "");
                            PdfCosStream stream = xrefEntries[i]
                                .ReferencedObject as PdfCosStream;
                            if ((stream == null) ||
                                (stream.DataOffset <= 0L) ||
                                (stream.InternalStream != null))
                            {
                                continue;
                            }
                            PdfCosIndirectReference lengthReference = stream["/Length"]
                                as PdfCosIndirectReference;
                            if (lengthReference == null)
                            {
                                continue;
                            }
                            PdfCosNumber length = LoadObject(lengthReference,
                                securityHandler) as PdfCosNumber;
                            if (length == null)
                            {
                                // When the length object cannot be loaded, the length is guessed
                                // as width × height × 3 from the image keys. Example: /Width 100
                                // and /Height 50 give 15000; a stream without those keys gets 0.
                                int width = stream.GetInt("/Width", 0);
                                int height = stream.GetInt("/Height", 0);
                                length = new PdfCosNumber((double)(width * height
                                    * 3));
                            }
                            reader.Seek(stream.DataOffset, SeekOrigin.Begin);
                            // The indirect length was loaded through LoadObject, which moves the
                            // reader, so the seek back to the data must come before this read.
                            int streamLength = (int)length.Value;
                            stream.InternalStream = parser.ReadStreamData(
                                streamLength, (int)stream.LoadedObjectNumber, stream
                                .SequenceNumber, securityHandler, buffer);
                            break;
                        // For an 'o' entry, Offset holds the number of the object stream that
                        // contains the object; unpacking that stream fills the entries of all its
                        // objects at once.
                        case 'o':
                            PdfCosIndirectReference streamReference = new PdfCosIndirectReference(
                                (int)xrefEntries[i].Offset, 0);
                            PdfCosStream objectStream = LoadObject(streamReference, securityHandler)
                                as PdfCosStream;
                            if (objectStream == null)
                            {
                                continue;
                            }
                            LoadObjectStream(objectStream, i);
                            break;
                        // Free entries cache PdfCosNull so they are not revisited; entries of any
                        // other type stay null.
                        case 'f':
                            xrefEntries[i].ReferencedObject = PdfCosNull.Instance;
                            break;
                    }
                }
            }
        }

        internal void LoadAllObjectsRepairingLengths()
        {
            // Streams whose data still needs reading, keyed by object number. They are handled
            // after every entry has been visited, so the full set of offsets is known for the
            // length estimates.
            Dictionary<int, PdfCosStream> pendingStreams = new Dictionary<int, PdfCosStream>();
            for (int i = 0; i < xrefEntries.Length; i++)
            {
                if (xrefEntries[i] != null)
                {
                    if (xrefEntries[i].ReferencedObject == null)
                    {
                        switch (xrefEntries[i].Type)
                        {
                            case 'n':
                                reader.Seek(xrefEntries[i].Offset, SeekOrigin.Begin);
                                xrefEntries[i].ReferencedObject =
                                    parser.ResolveCosObject(buffer, true, "");
                                PdfCosStream stream = xrefEntries[i]
                                    .ReferencedObject as PdfCosStream;
                                if (stream == null)
                                {
                                    continue;
                                }
                                if (stream.DataOffset <= 0L)
                                {
                                    continue;
                                }
                                // A stream that already has data is skipped only when that data is
                                // non-empty; an empty one is read again in the second pass.
                                if (stream.InternalStream != null)
                                {
                                    if (stream.InternalStream.Length != 0L)
                                    {
                                        continue;
                                    }
                                }
                                // Stream data is never read in the first pass, whether /Length is
                                // direct or indirect; every such stream waits for the second pass.
                                pendingStreams[i] = stream;
                                continue;
                            case 'o':
                                PdfCosIndirectReference streamReference = new
                                    PdfCosIndirectReference((int)xrefEntries[i].Offset,
                                    0);
                                PdfCosStream objectStream = LoadObject(streamReference,
                                    securityHandler) as PdfCosStream;
                                if (objectStream == null)
                                {
                                    continue;
                                }
                                // An object stream needs its data before it can be unpacked, so it
                                // is read here with its indirect /Length.
                                if (objectStream.InternalStream == null)
                                {
                                    PdfCosIndirectReference lengthReference = objectStream
                                        ["/Length"] as PdfCosIndirectReference;
                                    if (lengthReference != null)
                                    {
                                        PdfCosNumber length = LoadObject(lengthReference,
                                            securityHandler) as PdfCosNumber;
                                        if (length != null)
                                        {
                                            reader.Seek(objectStream.DataOffset, SeekOrigin
                                                .Begin);
                                            int streamLength = (int)length.Value;
                                            objectStream.InternalStream = parser.ReadStreamData
                                                (streamLength, (int)objectStream.LoadedObjectNumber,
                                                objectStream.SequenceNumber, securityHandler, buffer);
                                            // Removed from the pending set in case its own 'n'
                                            // entry, visited earlier, queued it.
                                            pendingStreams.Remove((int)
                                                objectStream.OriginalObjectNumber);
                                        }
                                    }
                                }
                                // Object streams whose data could not be read are skipped, and
                                // their members stay unloaded.
                                if (objectStream.InternalStream == null)
                                {
                                    continue;
                                }
                                LoadObjectStream(objectStream, i);
                                continue;
                            case 'f':
                                xrefEntries[i].ReferencedObject = PdfCosNull.Instance;
                                break;
                        }
                    }
                }
            }
            if (pendingStreams.Count > 0)
            {
                // Built once for all pending streams.
                long[] offsets = GetSortedOffsets();
                foreach (KeyValuePair<int, PdfCosStream> pending in pendingStreams)
                {
                    PdfCosStream stream = pending.Value;
                    string subtype = stream.GetString("/Subtype", "");
                    PdfCosNumber length = null;
                    PdfCosIndirectReference lengthReference = stream["/Length"] as
                        PdfCosIndirectReference;
                    if (lengthReference != null)
                    {
                        length = LoadObject(lengthReference, securityHandler) as PdfCosNumber;
                    }
                    else
                    {
                        length = stream["/Length"] as PdfCosNumber;
                    }
                    // A missing or unreadable /Length is taken as 0, which triggers the estimate
                    // below.
                    if (length == null)
                    {
                        length = new PdfCosNumber(0d);
                    }
                    bool lengthEstimated = false;
                    reader.Seek(stream.DataOffset, SeekOrigin
                        .Begin);
                    int streamLength = (int)length.Value;
                    // Lengths under 3 are estimated from the file layout: the data is taken to run
                    // from DataOffset to the next larger object offset, or to the end of the file.
                    // Example: an object at 1000 with data at 1050 and the next offset at 4000
                    // gives 2950 bytes.
                    if (streamLength < 3)
                    {
                        long objectOffset = xrefEntries[pending.Key].Offset;
                        // If the object's own offset is not among the sorted offsets, the stated
                        // length is kept.
                        int position = Array.IndexOf(offsets, objectOffset);
                        if (position != -1)
                        {
                            // Skips every entry equal to this object's offset, so position lands
                            // on the next larger one.
                            for (; (position < offsets.Length) && (
                                offsets[position] == objectOffset);
                                position++) {}
                            if (position == offsets.Length)
                            {
                                streamLength = (int)(parser.Stream.Length
                                    - stream.DataOffset);
                            }
                            else
                            {
                                streamLength = (int)(offsets[position]
                                    - stream.DataOffset);
                            }
                            lengthEstimated = true;
                        }
                    }
                    if (streamLength > 0)
                    {
                        // An estimated length usually takes in the endstream keyword and whatever
                        // follows it. Non-image data is therefore read raw, trimmed, and only then
                        // decrypted. Images and streams with a usable length are read normally.
                        if ((subtype != "/Image") && lengthEstimated)
                        {
                            stream.InternalStream = parser.ReadStreamData(
                                streamLength, (int)stream.LoadedObjectNumber, stream
                                .SequenceNumber, new PassThroughSecurityHandler(), buffer);
                            byte[] endStream = { (byte)'e', (byte)'n', (byte)'d', (byte)'s',
                                (byte)'t', (byte)'r', (byte)'e', (byte)'a', (byte)'m', };
                            byte[] tail = new byte[endStream.Length];
                            if (stream.InternalStream.Length > endStream.Length)
                            {
                                long end = stream.InternalStream.Length
                                    - endStream.Length;
                                // Searches backward from the last place the marker fits; end stops
                                // at 0 when no marker is found at any position above 0.
                                for (; end > 0L; end--)
                                {
                                    stream.InternalStream.Position = end;
                                    stream.InternalStream.Read
                                        (tail, 0, tail.Length);
                                    if (PdfSyntaxHelper.BytesEqual(endStream, 0,
                                        tail, 0, endStream.Length))
                                    {
                                        break;
                                    }
                                }
                                if (end > 0L)
                                {
                                    // Cuts at the marker: the keyword and everything after it are
                                    // dropped, while bytes before it, such as a line break, stay.
                                    stream.InternalStream.SetLength(end);
                                }
                                else if (stream.InternalStream.Length <= 21L)
                                {
                                    // Without a marker, data of 21 bytes or fewer is emptied and
                                    // longer data is kept whole.
                                    stream.InternalStream.SetLength(0L);
                                }
                            }
                            else
                            {
                                // Data no longer than the marker is always emptied.
                                stream.InternalStream.SetLength(0L);
                            }
                            // Decryption comes after trimming, on the cut data only, and only when
                            // a real handler is set.
                            if ((stream.InternalStream.Length > 0L) &&
                                !(securityHandler is PassThroughSecurityHandler))
                            {
                                stream.InternalStream = securityHandler.DecryptData(
                                    stream.InternalStream, (int)stream
                                    .LoadedObjectNumber, stream.SequenceNumber) as PdfStream;
                            }
                        }
                        else
                        {
                            // Also reached for an estimated image length, read with the document's
                            // handler.
                            stream.InternalStream = parser.ReadStreamData(
                                streamLength, (int)stream.LoadedObjectNumber, stream
                                .SequenceNumber, securityHandler, buffer);
                        }
                    }
                    else
                    {
                        // A non-positive length still attaches an empty stream, so the entry does
                        // not stay without data.
                        stream.InternalStream = new PdfBlockStream();
                    }
                }
            }
        }

        private long[] GetSortedOffsets()
        {
            // Missing entries contribute 0, and 'o' entries contribute their object-stream number,
            // so these small values sort to the front.
            long[] offsets = new long[xrefEntries.Length];
            for (int i = 0; i < xrefEntries.Length; i++)
            {
                if (xrefEntries[i] != null)
                {
                    offsets[i] = xrefEntries[i].Offset;
                }
            }
            Array.Sort(offsets);
            return offsets;
        }

        internal void LoadCatalogEntry(string key)
        {
            PdfCosDictionary container = catalog;
            PdfCosObject value = container[key];
            // A key missing from the catalog is looked up in /Names next, which is loaded and
            // written back into the catalog on the way.
            if (value == null)
            {
                PdfCosDictionary names = catalog["/Names"] as PdfCosDictionary;
                if (names == null)
                {
                    PdfCosIndirectReference namesReference = catalog["/Names"] as
                        PdfCosIndirectReference;
                    if (namesReference != null)
                    {
                        names = LoadObject(namesReference, securityHandler) as PdfCosDictionary;
                        if (names != null)
                        {
                            catalog["/Names"] = names;
                        }
                    }
                }
                if (names != null)
                {
                    container = names;
                    value = container[key];
                }
            }
            // Only one level is loaded here; nested references are handled by ResolveReferences
            // below.
            if ((value != null) && (value.Type == PdfCosObjectType
                .IndirectReference))
            {
                value = LoadObject(value as PdfCosIndirectReference, securityHandler);
            }
            if (value != null)
            {
                // The loaded value replaces the reference in whichever dictionary held the key.
                // Dictionaries and arrays are then resolved in full, without detaching.
                container[key] = value;
                if ((value.Type == PdfCosObjectType.Cos) || (value.Type ==
                    PdfCosObjectType.Dictionary) || (value.Type == PdfCosObjectType.Array))
                {
                    ResolveReferences(value, false, true);
                }
            }
        }

        internal PdfCosDictionary LoadOutlines()
        {
            // The page tree is walked first, so the /Kids arrays hold loaded dictionaries before
            // the outline tree is resolved.
            CollectPages(catalog["/Pages"] as PdfCosDictionary);
            PdfCosDictionary outlines = catalog["/Outlines"] as PdfCosDictionary;
            if (outlines == null)
            {
                PdfCosIndirectReference outlinesReference = catalog["/Outlines"]
                    as PdfCosIndirectReference;
                if (outlinesReference != null)
                {
                    outlines = LoadObject(outlinesReference, securityHandler) as PdfCosDictionary;
                }
            }
            if (outlines != null)
            {
                // With detach set, every Cos container reached from the outlines has its loaded
                // object number cleared and is marked modified; /Page and /Pages objects are left
                // as references.
                ResolveReferences(outlines, true, true);
            }
            return outlines;
        }

        internal void LoadJavaScript()
        {
            PdfCosDictionary names = catalog["/Names"] as PdfCosDictionary;
            if (names == null)
            {
                PdfCosIndirectReference namesReference = catalog["/Names"] as
                    PdfCosIndirectReference;
                if (namesReference != null)
                {
                    names = LoadObject(namesReference, securityHandler) as PdfCosDictionary;
                    if (names != null)
                    {
                        catalog["/Names"] = names;
                    }
                }
            }
            if (names != null)
            {
                // /Names is written back into the catalog first, as in the other name-tree
                // loaders.
                PdfCosDictionary javaScript = names["/JavaScript"] as PdfCosDictionary;
                if (javaScript == null)
                {
                    PdfCosIndirectReference javaScriptReference = names["/JavaScript"]
                        as PdfCosIndirectReference;
                    if (javaScriptReference != null)
                    {
                        javaScript = LoadObject(javaScriptReference, securityHandler) as PdfCosDictionary;
                    }
                }
                if (javaScript != null)
                {
                    names["/JavaScript"] = javaScript;
                    // The /JavaScript tree is resolved in full with detach set, streams included.
                    ResolveReferences(javaScript, true, true);
                }
            }
        }

        internal void LoadEmbeddedFiles(bool loadStreams)
        {
            PdfCosDictionary names = catalog["/Names"] as PdfCosDictionary;
            if (names == null)
            {
                PdfCosIndirectReference namesReference = catalog["/Names"] as
                    PdfCosIndirectReference;
                if (namesReference != null)
                {
                    names = LoadObject(namesReference, securityHandler) as PdfCosDictionary;
                    if (names != null)
                    {
                        catalog["/Names"] = names;
                    }
                }
            }
            if (names != null)
            {
                PdfCosDictionary embeddedFiles = names["/EmbeddedFiles"] as
                    PdfCosDictionary;
                if (embeddedFiles == null)
                {
                    PdfCosIndirectReference embeddedFilesReference = names["/EmbeddedFiles"]
                        as PdfCosIndirectReference;
                    if (embeddedFilesReference != null)
                    {
                        embeddedFiles = LoadObject(embeddedFilesReference, securityHandler) as PdfCosDictionary;
                    }
                }
                if (embeddedFiles != null)
                {
                    names["/EmbeddedFiles"] = embeddedFiles;
                    // loadStreams is passed on, so a caller can resolve the embedded file entries
                    // without reading the file data.
                    ResolveReferences(embeddedFiles, true, loadStreams);
                }
            }
        }

        internal void LoadNamedDestinations()
        {
            PdfCosDictionary names = catalog["/Names"] as PdfCosDictionary;
            if (names == null)
            {
                PdfCosIndirectReference namesReference = catalog["/Names"] as
                    PdfCosIndirectReference;
                if (namesReference != null)
                {
                    names = LoadObject(namesReference, securityHandler) as PdfCosDictionary;
                    if (names != null)
                    {
                        catalog["/Names"] = names;
                    }
                }
            }
            if (names != null)
            {
                PdfCosDictionary dests = names["/Dests"] as PdfCosDictionary;
                if (dests == null)
                {
                    PdfCosIndirectReference destsReference = names["/Dests"]
                        as PdfCosIndirectReference;
                    if (destsReference != null)
                    {
                        dests = LoadObject(destsReference, securityHandler) as PdfCosDictionary;
                    }
                }
                if (dests != null)
                {
                    names["/Dests"] = dests;
                    // The /Dests tree is resolved in full with detach set, streams included.
                    ResolveReferences(dests, true, true);
                }
            }
        }

        internal PdfCosDictionary LoadPage(int pageNumber, bool loadAnnotations, bool
            loadContents)
        {
            // Range is checked against pageCount, not against the pages list.
            if ((pageNumber < 0) || (pageNumber >= pageCount))
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }
            // Each entry of the page is loaded one level deep, and the loaded value replaces its
            // reference; annotations and contents are handled only when asked for.
            PdfCosDictionary page = FindPage(pageNumber);
            foreach (string key in page.Keys)
            {
                switch (key)
                {
                    case "/Annots":
                        if (!loadAnnotations)
                        {
                            continue;
                        }
                        ResolveReferences(page["/Annots"], false, true);
                        continue;
                    case "/Contents":
                        if (!loadContents)
                        {
                            continue;
                        }
                        PdfCosObject contents = page["/Contents"];
                        // Only an indirect /Contents is changed, and it ends up as an array either
                        // way. A loaded object of Cos type is replaced by an array holding the
                        // reference, and a loaded array is stored in place.
                        if (contents.Type != PdfCosObjectType.IndirectReference)
                        {
                            continue;
                        }
                        PdfCosIndirectReference contentsReference = contents as
                            PdfCosIndirectReference;
                        long objectNumber = contentsReference.ObjectNumber;
                        contents = LoadObject(contentsReference, securityHandler);
                        if (contents.Type == PdfCosObjectType.Cos)
                        {
                            // The cache entry is cleared, so the next LoadObject of that number
                            // parses the contents again.
                            xrefEntries[objectNumber].ReferencedObject = null;
                            PdfCosArray contentsArray = new PdfCosArray();
                            contentsArray.Add(contentsReference);
                            page["/Contents"] = contentsArray;
                        }
                        else if (contents.Type == PdfCosObjectType.Array)
                        {
                            xrefEntries[objectNumber].ReferencedObject = null;
                            page["/Contents"] = contents;
                        }
                        continue;
                    case "/Resources":
                        PdfCosObject resourcesObject = page["/Resources"];
                        // Resources are loaded, and so are their /Font, /XObject, /ColorSpace,
                        // /Pattern, /Shading and /Properties dictionaries, one level only.
                        if (resourcesObject.Type == PdfCosObjectType.IndirectReference)
                        {
                            resourcesObject = LoadObject(resourcesObject as
                                PdfCosIndirectReference, securityHandler);
                        }
                        if (resourcesObject == null)
                        {
                            continue;
                        }
                        page["/Resources"] = resourcesObject;
                        PdfCosDictionary resources = resourcesObject as PdfCosDictionary;
                        PdfCosIndirectReference fontReference = resources["/Font"] as
                            PdfCosIndirectReference;
                        if (fontReference != null)
                        {
                            resources["/Font"] = LoadObject(fontReference, securityHandler);
                        }
                        PdfCosIndirectReference xobjectReference = resources["/XObject"] as
                            PdfCosIndirectReference;
                        if (xobjectReference != null)
                        {
                            resources["/XObject"] = LoadObject(xobjectReference, securityHandler);
                        }
                        PdfCosIndirectReference colorSpaceReference = resources["/ColorSpace"] as
                            PdfCosIndirectReference;
                        if (colorSpaceReference != null)
                        {
                            resources["/ColorSpace"] = LoadObject(colorSpaceReference,
                                securityHandler);
                        }
                        PdfCosIndirectReference patternReference = resources["/Pattern"] as
                            PdfCosIndirectReference;
                        if (patternReference != null)
                        {
                            resources["/Pattern"] = LoadObject(patternReference, securityHandler);
                        }
                        PdfCosIndirectReference shadingReference = resources["/Shading"] as
                            PdfCosIndirectReference;
                        if (shadingReference != null)
                        {
                            resources["/Shading"] = LoadObject(shadingReference, securityHandler);
                        }
                        PdfCosIndirectReference propertiesReference = resources["/Properties"]
                            as PdfCosIndirectReference;
                        if (propertiesReference != null)
                        {
                            resources["/Properties"] = LoadObject(propertiesReference,
                                securityHandler);
                        }
                        // Loading is not counted as an edit.
                        resources.IsModified = false;
                        continue;
                    default:
                        PdfCosObject value = page[key];
                        // Any other indirect value, /Parent included, is replaced by its loaded
                        // object.
                        if (value.Type == PdfCosObjectType.IndirectReference)
                        {
                            value = LoadObject(value as
                                PdfCosIndirectReference, securityHandler);
                            page[key] = value;
                        }
                        continue;
                }
            }
            // Same for the page itself.
            page.IsModified = false;
            return page;
        }

        internal PdfCosDictionary[] GetPages(int[] pageNumbers, bool detach, bool
            shareEntries)
        {
            // Kept so the table can be put back after the loop, whichever table the loop used.
            PdfXrefEntry[] savedEntries = xrefEntries;
            // With detach and without shareEntries, the loop runs against a copy of the xref
            // table, so objects cached during this call go into copied entries.
            if (detach)
            {
                if (!shareEntries)
                {
                    PdfXrefEntry[] copy = new PdfXrefEntry[xrefEntries.Length];
                    for (int i = 0; i < copy.Length; i++)
                    {
                        if (xrefEntries[i] != null)
                        {
                            copy[i] = new PdfXrefEntry(xrefEntries[i]);
                        }
                    }
                    xrefEntries = copy;
                }
            }
            PdfCosDictionary[] result = new PdfCosDictionary[pageNumbers.Length];
            for (int j = 0; j < pageNumbers.Length; j++)
            {
                PdfCosDictionary page = null;
                // Pages already in the list are reused; others are found by walking the tree.
                if (pageNumbers[j] < pages.Count)
                {
                    page = pages[pageNumbers[j]];
                }
                if (page == null)
                {
                    page = FindPage(pageNumbers[j]);
                }
                // Resources are merged from ancestors before any copy, so a detached page starts
                // with its full resource set.
                InheritResources(page);
                if (detach)
                {
                    // The source page's OriginalObjectNumber is carried over to the copy.
                    long originalNumber = (page as PdfCosDictionaryContainer)
                        .OriginalObjectNumber;
                    page = PageDictionaryCopier.CopyPage(page);
                    (page as PdfCosDictionaryContainer).OriginalObjectNumber =
                        originalNumber;
                    // With detach set, every reference reachable from the copy is loaded, and each
                    // container met has its loaded object number cleared and is marked modified.
                    ResolveReferences(page, true, true);
                    PdfCosArray annots = page["/Annots"] as PdfCosArray;
                    if (annots != null)
                    {
                        // /Annots becomes a new array holding the same items, so adding or
                        // removing annotations on one result leaves other pages' arrays and the
                        // source's array as they were.
                        PdfCosArray annotsCopy = new PdfCosArray();
                        for (int k = 0; k < annots.Length; k++)
                        {
                            annotsCopy.Add(annots[k]);
                        }
                        page["/Annots"] = annotsCopy;
                    }
                }
                // Boxes and rotation are inherited after any copy, so detached pages hold them as
                // their own entries.
                InheritBox(page, PdfNames.MediaBox);
                InheritBox(page, PdfNames.CropBox);
                InheritBox(page, PdfNames.TrimBox);
                InheritBox(page, PdfNames.BleedBox);
                InheritBox(page, PdfNames.ArtBox);
                InheritRotate(page);
                result[j] = page;
            }
            // The shared table is restored.
            xrefEntries = savedEntries;
            return result;
        }

        private void InheritBox(PdfCosDictionary page, PdfCosName boxName)
        {
            // A page that has the box keeps its own value.
            if (page[boxName] == null)
            {
                PdfCosArray box = null;
                // The form of /Parent decides which walk runs. A referenced parent is followed
                // through the xref cache without loading anything, and only direct box arrays are
                // read. A direct parent is followed through direct /Parent dictionaries, and an
                // indirect box is loaded into its xref entry. Each walk stops at the first
                // ancestor with the box or when the chain changes form. Example: a page without
                // /MediaBox whose grandparent has one gets the grandparent's array.
                if (page["/Parent"] != null)
                {
                    PdfCosIndirectReference parentReference = page["/Parent"]
                        as PdfCosIndirectReference;
                    while (parentReference != null)
                    {
                        PdfXrefEntry entry = XrefEntries[parentReference.ObjectNumber];
                        if (entry == null)
                        {
                            break;
                        }
                        PdfCosDictionary parent = entry.ReferencedObject
                            as PdfCosDictionary;
                        if (parent == null)
                        {
                            break;
                        }
                        box = parent[boxName] as PdfCosArray;
                        if (box != null)
                        {
                            break;
                        }
                        parentReference = parent["/Parent"] as PdfCosIndirectReference;
                    }
                    PdfCosDictionary ancestor = page["/Parent"] as PdfCosDictionary;
                    while (ancestor != null)
                    {
                        box = ancestor[boxName] as PdfCosArray;
                        if (box == null)
                        {
                            PdfCosIndirectReference boxReference = ancestor[boxName]
                                as PdfCosIndirectReference;
                            if (boxReference != null)
                            {
                                PdfXrefEntry boxEntry = XrefEntries[boxReference.ObjectNumber];
                                if (boxEntry == null)
                                {
                                    break;
                                }
                                if (boxEntry.ReferencedObject == null)
                                {
                                    boxEntry.ReferencedObject = LoadObject(boxReference,
                                        securityHandler) as PdfCosArray;
                                }
                                box = boxEntry.ReferencedObject as PdfCosArray;
                            }
                        }
                        if (box != null)
                        {
                            break;
                        }
                        ancestor = ancestor["/Parent"] as PdfCosDictionary;
                    }
                }
                if (box != null)
                {
                    // The inherited array is stored on the page itself; the ancestor keeps it too.
                    page[boxName] = box;
                }
            }
        }

        private void InheritRotate(PdfCosDictionary page)
        {
            // Same two walks as InheritBox, for /Rotate; a page with no /Rotate anywhere in its
            // chain is left without the key.
            if (page["/Rotate"] == null)
            {
                PdfCosNumber rotate = null;
                if (page["/Parent"] != null)
                {
                    PdfCosIndirectReference parentReference = page["/Parent"]
                        as PdfCosIndirectReference;
                    while (parentReference != null)
                    {
                        PdfXrefEntry entry = XrefEntries[parentReference.ObjectNumber];
                        if (entry == null)
                        {
                            break;
                        }
                        PdfCosDictionary parent = entry.ReferencedObject
                            as PdfCosDictionary;
                        if (parent == null)
                        {
                            break;
                        }
                        rotate = parent["/Rotate"] as PdfCosNumber;
                        if (rotate != null)
                        {
                            break;
                        }
                        parentReference = parent["/Parent"] as PdfCosIndirectReference;
                    }
                    PdfCosDictionary ancestor = page["/Parent"] as PdfCosDictionary;
                    while (ancestor != null)
                    {
                        rotate = ancestor["/Rotate"] as PdfCosNumber;
                        if (rotate == null)
                        {
                            PdfCosIndirectReference rotateReference = ancestor["/Rotate"]
                                as PdfCosIndirectReference;
                            if (rotateReference != null)
                            {
                                PdfXrefEntry rotateEntry = XrefEntries[rotateReference.ObjectNumber];
                                if (rotateEntry == null)
                                {
                                    break;
                                }
                                if (rotateEntry.ReferencedObject == null)
                                {
                                    rotateEntry.ReferencedObject = LoadObject(rotateReference,
                                        securityHandler) as PdfCosNumber;
                                }
                                rotate = rotateEntry.ReferencedObject as PdfCosNumber;
                            }
                        }
                        if (rotate != null)
                        {
                            break;
                        }
                        ancestor = ancestor["/Parent"] as PdfCosDictionary;
                    }
                }
                if (rotate != null)
                {
                    page["/Rotate"] = rotate;
                }
            }
        }

        private void InheritResources(PdfCosDictionary page)
        {
            PdfCosDictionary inherited = null;
            // Finds the nearest ancestor /Resources with the same two walks as InheritBox; the
            // direct walk also loads an indirect dictionary into its xref entry.
            if (page["/Parent"] != null)
            {
                PdfCosIndirectReference parentReference = page["/Parent"] as
                    PdfCosIndirectReference;
                while (parentReference != null)
                {
                    PdfXrefEntry entry = XrefEntries[parentReference.ObjectNumber];
                    if (entry == null)
                    {
                        break;
                    }
                    PdfCosDictionary parent = entry.ReferencedObject
                        as PdfCosDictionary;
                    if (parent == null)
                    {
                        break;
                    }
                    inherited = parent["/Resources"] as PdfCosDictionary;
                    if (inherited != null)
                    {
                        break;
                    }
                    parentReference = parent["/Parent"] as PdfCosIndirectReference;
                }
                PdfCosDictionary ancestor = page["/Parent"] as PdfCosDictionary;
                while (ancestor != null)
                {
                    inherited = ancestor["/Resources"] as PdfCosDictionary;
                    if (inherited == null)
                    {
                        PdfCosIndirectReference resourcesReference = ancestor["/Resources"]
                            as PdfCosIndirectReference;
                        if (resourcesReference != null)
                        {
                            PdfXrefEntry resourcesEntry = XrefEntries[resourcesReference.ObjectNumber];
                            if (resourcesEntry != null)
                            {
                                if (resourcesEntry.ReferencedObject == null)
                                {
                                    resourcesEntry.ReferencedObject = LoadObject(resourcesReference,
                                        securityHandler);
                                }
                                inherited = resourcesEntry.ReferencedObject as PdfCosDictionary;
                            }
                        }
                    }
                    if (inherited != null)
                    {
                        break;
                    }
                    ancestor = ancestor["/Parent"] as PdfCosDictionary;
                }
            }
            // A direct dictionary is used as it is; an indirect one is loaded through the xref
            // cache below.
            PdfCosDictionary resources = page["/Resources"] as PdfCosDictionary;
            if (resources == null)
            {
                PdfCosIndirectReference ownReference = page["/Resources"] as
                    PdfCosIndirectReference;
                if (ownReference != null)
                {
                    PdfXrefEntry ownEntry = XrefEntries[ownReference.ObjectNumber];
                    if (ownEntry != null)
                    {
                        if (ownEntry.ReferencedObject == null)
                        {
                            ownEntry.ReferencedObject = LoadObject(ownReference, securityHandler);
                        }
                        resources = ownEntry.ReferencedObject as PdfCosDictionary;
                        if (resources != null)
                        {
                            // The loaded dictionary's /Type key is set to null.
                            resources["/Type"] = null;
                        }
                    }
                }
            }
            // When both are present and different, PageSpaceHelper.MergeResources combines them.
            // When only the inherited one is present, it is used. When only the page's own is
            // present, resources becomes null here and the page's entry is left as it was.
            if ((resources != null) && (inherited != null))
            {
                if (!ReferenceEquals(resources, inherited))
                {
                    resources = PageSpaceHelper.MergeResources(resources, inherited);
                }
            }
            else
            {
                resources = inherited;
            }
            if (resources != null)
            {
                // A Cos container is rebuilt as a plain dictionary over the same entries before it
                // is stored on the page.
                if (resources.Type == PdfCosObjectType.Cos)
                {
                    resources = new PdfCosDictionary(resources.Entries);
                }
                page["/Resources"] = resources;
            }
        }

        internal PdfCosDictionary CopyPage(int pageNumber)
        {
            if ((pageNumber < 0) || (pageNumber >= pageCount))
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }
            PdfCosDictionary page = FindPage(pageNumber);
            // Boxes are inherited onto the source page first, which adds them to that page,
            // because the copy has no /Parent to inherit through.
            InheritBox(page, PdfNames.MediaBox);
            InheritBox(page, PdfNames.CropBox);
            // Only the listed keys are taken; /Rotate is taken as set on the page itself and is
            // not inherited here.
            PdfCosDictionary copy = new PdfCosDictionary();
            copy["/MediaBox"] = page["/MediaBox"];
            copy["/CropBox"] = page["/CropBox"];
            copy["/Rotate"] = page["/Rotate"];
            copy["/Contents"] = page["/Contents"];
            copy["/Resources"] = page["/Resources"];
            copy["/Group"] = page["/Group"];
            copy["/Annots"] = page["/Annots"];
            // With detach set, everything reachable from the copy, contents and resources
            // included, is loaded; each container met has its loaded object number cleared and is
            // marked modified.
            ResolveReferences(copy, true, true);
            InheritBox(copy, PdfNames.MediaBox);
            InheritBox(copy, PdfNames.CropBox);
            // A fresh /Annots array, so the copy's list can change without touching the source
            // page's list.
            PdfCosArray annots = copy["/Annots"] as PdfCosArray;
            if (annots != null)
            {
                PdfCosArray annotsCopy = new PdfCosArray();
                for (int i = 0; i < annots.Length; i++)
                {
                    annotsCopy.Add(annots[i]);
                }
                copy["/Annots"] = annotsCopy;
            }
            return copy;
        }

        internal PdfCosParser Parser
        {
            get
            {
                return parser;
            }
        }

        internal PdfSecurityHandler SecurityHandler
        {
            get
            {
                return securityHandler;
            }
        }

        internal string Version
        {
            get
            {
                return version;
            }
        }

        internal long StartXrefOffset
        {
            get
            {
                return startXrefOffset;
            }
        }

        internal bool UsesXrefStreams
        {
            get
            {
                return usesXrefStreams;
            }
        }

        internal CatalogDictionary Catalog
        {
            get
            {
                return catalog;
            }
        }

        internal PdfCosDictionary OptionalContent
        {
            get
            {
                return optionalContent;
            }
        }

        internal PdfCosDictionary AcroForm
        {
            get
            {
                return acroForm;
            }
        }

        internal PdfCosDictionaryContainer DocumentInfo
        {
            get
            {
                return documentInfo;
            }
        }

        internal PdfXrefEntry[] XrefEntries
        {
            get
            {
                return xrefEntries;
            }
        }

        internal List<PdfCosDictionaryContainer> Pages
        {
            get
            {
                return pages;
            }
        }

        internal int PageCount
        {
            get
            {
                return pageCount;
            }
            // Settable, so a caller can change the bound that LoadPage, CopyPage and FindPage
            // check against.
            set
            {
                pageCount = value;
            }
        }

        internal long XrefEntryCount
        {
            get
            {
                return xrefEntries.Length;
            }
        }

        internal bool TryReadXref()
        {
            bool result = false;
            // A negative header offset, meaning no "%PDF-" in the first 1024 bytes, fails at once.
            // Otherwise the offset becomes the shift used when xref offsets count from the header.
            int headerOffset = ReadHeader();
            if (headerOffset >= 0)
            {
                startXrefOffset = FindStartXref();
                if (startXrefOffset > 0L)
                {
                    if (ReadXrefChain(buffer, startXrefOffset, headerOffset))
                    {
                        result = true;
                        // Every 'n' entry must point inside the file; one offset outside [0, file
                        // length) rejects the whole table.
                        for (int i = 0; i < xrefEntries.Length;
                            i++)
                        {
                            if (xrefEntries[i] != null)
                            {
                                if (xrefEntries[i].Type == 'n')
                                {
                                    if (xrefEntries[i].Offset >= 0L)
                                    {
                                        if (xrefEntries[i].Offset < reader.Length)
                                        {
                                            continue;
                                        }
                                    }
                                    result = false;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            if (result)
            {
                // As a last check the root is parsed with the pass-through handler and must have a
                // /Pages key. The parsed root stays cached in its xref entry, where LoadCatalog's
                // LoadObject finds it later.
                securityHandler = new PassThroughSecurityHandler();
                PdfCosDictionaryContainer root = null;
                PdfCosIndirectReference rootReference = trailers[0]["/Root"] as PdfCosIndirectReference;
                if (rootReference != null)
                {
                    root = LoadObject(rootReference, securityHandler) as
                        PdfCosDictionaryContainer;
                }
                result = root != null;
                if (result)
                {
                    result = root["/Pages"] != null;
                }
            }
            return result;
        }

        private void EnsureXrefCapacity(long size)
        {
            // Grows the table to size and keeps existing entries at their numbers; a smaller size
            // leaves it as it is.
            if (xrefEntries == null)
            {
                xrefEntries = new PdfXrefEntry[size];
            }
            else
            {
                if (size > xrefEntries.Length)
                {
                    PdfXrefEntry[] entries = new PdfXrefEntry[size];
                    Array.Copy(xrefEntries, 0, entries, 0, xrefEntries.Length);
                    xrefEntries = entries;
                }
            }
        }

        internal int ReadHeader()
        {
            reader.Seek(0L, SeekOrigin.Begin);
            // Only the first 1024 bytes are searched for the header.
            reader.Read(buffer, 0, 1024);
            byte[] header = { (byte)'%', (byte)'P', (byte)'D', (byte)'F', (byte)'-', };
            int headerOffset = PdfSyntaxHelper.IndexOf(buffer, 0, header);
            if (headerOffset >= 0)
            {
                // The version is the three bytes after "%PDF-": "%PDF-1.7" gives "1.7".
                version = SingleByteEncoding.Shared.Decode(buffer, headerOffset
                    + 5, 3);
            }
            return headerOffset;
        }

        internal long FindStartXref()
        {
            byte[] tail = new byte[4096];
            long offset = -1L;
            // Reads the last 4096 bytes, or the whole file if it is shorter.
            long start = (reader.Length < tail.Length) ? 0L :
                reader.Length - tail.Length;
            reader.Seek(start, SeekOrigin.Begin);
            int read = reader.Read(tail, 0, tail.Length);
            if (read > 0)
            {
                byte[] marker = { (byte)'s', (byte)'t', (byte)'a', (byte)'r', (byte)'t', (byte)'x', (byte)'r',
                    (byte)'e', (byte)'f', };
                // Searches backward, so the last startxref keyword in that tail wins. Without the
                // keyword the result stays -1.
                for (int i = read - marker.Length;
                    i >= 0; i--)
                {
                    if (PdfSyntaxHelper.BytesEqual(tail, i,
                        marker, 0, marker.Length))
                    {
                        i += marker.Length;
                        // Skips whitespace after the keyword, then takes the run of digits.
                        // Example: startxref, a line break and 12345 give 12345.
                        while ((i < read) && PdfSyntaxHelper.IsWhiteSpace(tail[i]))
                        {
                            i++;
                        }
                        int numberStart = i;
                        for (; (i < read) && (tail[i] >= 48) && (tail
                            [i] <= 57);
                            i++) {}
                        offset = (long)PdfValueConverter.ParseNumber(tail, numberStart,
                            i - numberStart);
                        break;
                    }
                }
            }
            return offset;
        }

        internal bool ReadXrefChain(byte[] data, long offset, int headerOffset)
        {
            // Sections are read newest first: the one at offset, then its /XRefStm, then its /Prev
            // chain. Entries are filled only where still null, so a number defined in a newer
            // section keeps that definition.
            if (ReadXrefSection(data, offset, headerOffset))
            {
                PdfCosStream trailer = trailers[trailers.Count - 1];
                // /XRefStm is read before /Prev, so a hybrid file's stream entries take precedence
                // over the older sections.
                long xrefStreamOffset = (long)trailer.GetNumber("/XRefStm", -1d);
                if (xrefStreamOffset > 0L)
                {
                    if (!ReadXrefChain(data, xrefStreamOffset, headerOffset))
                    {
                        return false;
                    }
                }
                long previousOffset = (long)trailer.GetNumber("/Prev", -1d);
                if (previousOffset > 0L)
                {
                    // A /Prev equal to the current offset or past the end of the file ends the
                    // chain as a failure, instead of rereading the same section or seeking beyond
                    // the data.
                    if ((previousOffset == offset) || (previousOffset >=
                        reader.Length))
                    {
                        return false;
                    }
                    if (!ReadXrefChain(data, previousOffset, headerOffset))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        internal bool ReadXrefSection(byte[] data, long offset, int headerOffset)
        {
            bool result = false;
            int shift = 0;
            // Two attempts are made. The first is at the stated offset. If it fails and the header
            // is not at byte 0, the second adds the header offset to the position and shifts every
            // 'n' offset of the section by the same amount. Example: the header is at 16 and
            // offset 500 fails, so 516 is tried, and an entry offset of 1000 is stored as 1016.
            for (int attempt = 0; attempt < 2; attempt++)
            {
                reader.Seek(offset, SeekOrigin.Begin);
                int c = reader.ReadByte();
                while (PdfSyntaxHelper.IsWhiteSpace(c))
                {
                    c = reader.ReadByte();
                }
                // Steps back one byte so the parser starts on the first byte that is not
                // whitespace.
                reader.Seek(-1, SeekOrigin.Current);
                // A section starting with 'x' is a classic xref table; one starting with a digit
                // is taken as the "N G obj" of an xref stream.
                if (c == 'x')
                {
                    if (!xrefFormatDetected)
                    {
                        xrefFormatDetected = true;
                        usesXrefStreams = false;
                    }
                    result = ReadXrefTable(data, shift);
                }
                else if ((c >= '0') && (c <= '9'))
                {
                    if (!xrefFormatDetected)
                    {
                        xrefFormatDetected = true;
                        usesXrefStreams = true;
                    }
                    result = ReadXrefStream(data, shift);
                }
                if (result)
                {
                    break;
                }
                else
                {
                    // A header at byte 0 gives no different position to retry.
                    if (headerOffset == 0)
                    {
                        break;
                    }
                }
                offset += headerOffset;
                shift = headerOffset;
            }
            return result;
        }

        private bool ReadXrefTable(byte[] data, int shift)
        {
            PdfTokenType token = PdfTokenType.Xref;
            int length = parser.Parser.ReadToken(data, out
                token);
            if (token != PdfTokenType.Xref)
            {
                return false;
            }
            // Subsections repeat while the next byte is a digit; each has a first number, a count,
            // and then count lines of offset, generation and type.
            for (; ; )
            {
                parser.Parser.SkipWhitespace();
                int next = reader.Peek();
                if ((next < 48) || (next > 57))
                {
                    break;
                }
                length = parser.Parser.ReadToken(data, out
                    token);
                if (token != 0)
                {
                    return false;
                }
                int first = (int)PdfValueConverter.ParseNumber(data, 0, length);
                length = parser.Parser.ReadToken(data, out
                    token);
                if (token != 0)
                {
                    return false;
                }
                int count = (int)PdfValueConverter.ParseNumber(data, 0, length);
                // The range is bounded by the file length, so a file of n bytes is taken to hold
                // at most n objects. This also bounds the allocation in EnsureXrefCapacity.
                if (!IsValidXrefRange(first, count, reader.Length))
                {
                    return false;
                }
                EnsureXrefCapacity(first + count);
                for (int number = first; number < first
                    + count; number++)
                {
                    length = parser.Parser.ReadToken(data, out
                        token);
                    if (token != 0)
                    {
                        return false;
                    }
                    long entryOffset = (long)PdfValueConverter.ParseNumber(data, 0, length);
                    length = parser.Parser.ReadToken(data, out
                        token);
                    if (token != 0)
                    {
                        return false;
                    }
                    int generation = (int)PdfValueConverter.ParseNumber(data, 0, length);
                    length = parser.Parser.ReadToken(data, out
                        token);
                    // The type is the first byte of the third token: 'n' for in use, 'f' for free.
                    char type = (char)data[0];
                    // An entry numbered 1 with offset 0, generation 65535 and type 'f' is stored
                    // as object 0 instead, and numbering continues from 1 with the next line.
                    if ((entryOffset == 0) && (generation == 65535) && (type ==
                        'f') && (number == 1))
                    {
                        number = 0;
                    }
                    if (xrefEntries[number] == null)
                    {
                        xrefEntries[number] = new PdfXrefEntry(entryOffset
                            + shift, generation, type);
                    }
                }
            }
            // After the last subsection, the keyword trailer and a dictionary must follow, or the
            // section is rejected.
            length = parser.Parser.ReadToken(data, out token);
            if (token != PdfTokenType.Trailer)
            {
                return false;
            }
            length = parser.Parser.ReadToken(data, out token);
            if (token != PdfTokenType.DictionaryStart)
            {
                return false;
            }
            PdfCosDictionary trailerDictionary = parser.ParseDictionary(data, 0, 0);
            if (trailerDictionary == null)
            {
                return false;
            }
            // The trailer dictionary is kept as a stream object, so the trailers list holds
            // classic trailers and xref streams alike.
            PdfCosStream trailer = trailerDictionary.ToStream();
            trailers.Add(trailer);
            return true;
        }

        internal bool ReadXrefStream(byte[] data, int shift)
        {
            bool result = false;
            PdfCosStream xrefStream = parser.ResolveCosObject(data, true, "") as
                PdfCosStream;
            if (xrefStream != null)
            {
                // The stream is added as a trailer before validation, so trailers grows even when
                // this section is rejected.
                trailers.Add(xrefStream);
                int size = xrefStream.GetInt("/Size", 0);
                // /Size and the stream's own number are both bounded by the file length, as in
                // ReadXrefTable.
                if (!IsValidXrefRange(0L, size, reader.Length) ||
                    !IsValidXrefRange(xrefStream.LoadedObjectNumber, 1L, reader.Length))
                {
                    return false;
                }
                // The table also has to cover the xref stream's own number, which may lie beyond
                // /Size.
                EnsureXrefCapacity(size);
                if (xrefStream.LoadedObjectNumber >= xrefEntries.Length)
                {
                    EnsureXrefCapacity(xrefStream.LoadedObjectNumber + 1L);
                }
                // Without /W nothing is decoded and the section fails.
                PdfCosArray widths = xrefStream["/W"] as PdfCosArray;
                if (widths != null)
                {
                    int typeWidth = widths.GetElementAsInt(0);
                    int offsetWidth = widths.GetElementAsInt(1);
                    int generationWidth = widths.GetElementAsInt(2);
                    PdfBlockStream entries = xrefStream.DecodedStream as PdfBlockStream;
                    // /Index lists pairs of first number and count; without it the stream covers 0
                    // to /Size - 1. Example: /Index [0 5 20 3] covers objects 0–4 and 20–22.
                    PdfCosArray index = xrefStream["/Index"] as PdfCosArray;
                    if (index == null)
                    {
                        result = ReadXrefStreamEntries(entries, 0, size, typeWidth,
                            offsetWidth, generationWidth, shift);
                    }
                    else
                    {
                        for (int i = 0; i < index.Length;
                            i = i + 2)
                        {
                            int first = index.GetElementAsInt(i);
                            int count = index.GetElementAsInt(i + 1);
                            // result keeps only the last subsection's outcome.
                            result = ReadXrefStreamEntries(entries, first, count,
                                typeWidth, offsetWidth, generationWidth, shift);
                        }
                    }
                }
            }
            return result;
        }

        internal bool ReadXrefStreamEntries(PdfBlockStream data, int first, int count,
            int typeWidth, int offsetWidth, int generationWidth, int shift)
        {
            int typeValue = 0;
            int offsetValue = 0;
            int generationValue = 0;
            // The bound is the larger of the file length and the decoded data length.
            long limit = Math.Max(reader.Length, (data != null) ? data.Length : 0L);
            if (!IsValidXrefRange(first, count, limit))
            {
                return false;
            }
            EnsureXrefCapacity((long)first + count);
            for (int number = first; number < first
                + count; number++)
            {
                generationValue = offsetValue = typeValue = 0;
                // Each field is big-endian over its width in bytes. Example: /W [1 2 1] with bytes
                // 01 03 E8 00 gives type 1, offset 1000 and generation 0.
                for (int i = 0; i < typeWidth; i++)
                {
                    typeValue = (typeValue << 8) + data.ReadByte();
                }
                for (int j = 0; j < offsetWidth; j++)
                {
                    offsetValue = (offsetValue << 8) + data.ReadByte();
                }
                for (int k = 0; k < generationWidth; k++)
                {
                    generationValue = (generationValue << 8) + data.ReadByte();
                }
                // Fields are read even for numbers that already have an entry, so the data stays
                // aligned with the next entry.
                if (xrefEntries[number] == null)
                {
                    // A type width of 0 means every entry is type 1. Types 0, 1 and 2 become 'f',
                    // 'n' and 'o', and any other value becomes '\0', which the load methods pass
                    // over.
                    int kind = (typeWidth != 0) ? typeValue : 1;
                    char type;
                    switch (kind)
                    {
                        case 2:
                            type = 'o';
                            break;
                        case 1:
                            type = 'n';
                            break;
                        case 0:
                            type = 'f';
                            break;
                        default:
                            type = '\0';
                            break;
                    }
                    long offset = (offsetWidth != 0) ? offsetValue : 0L;
                    if (type == 'n')
                    {
                        // Only in-use offsets are shifted. For 'o' entries the offset field holds
                        // the object-stream number and the generation field holds the object's
                        // index within that stream.
                        offset += shift;
                    }
                    int generation = (generationWidth != 0) ? generationValue : 0;
                    xrefEntries[number] = new PdfXrefEntry(offset,
                        generation, type);
                }
            }
            return true;
        }

        internal PdfCosObject LoadObject(PdfCosIndirectReference reference, PdfSecurityHandler
            handler, bool loadStream = true, string objectType = "")
        {
            PdfCosObject result = null;
            long objectNumber = reference.ObjectNumber;
            // Object number 0, numbers past the table and numbers with no entry all give null.
            if (objectNumber > 0L)
            {
                if (objectNumber < xrefEntries.Length)
                {
                    PdfXrefEntry entry = xrefEntries[objectNumber];
                    if (entry != null)
                    {
                        result = entry.ReferencedObject;
                        PdfCosStream cachedStream = result as PdfCosStream;
                        // A cached stream whose content was not loaded is parsed again when
                        // loadStream is set; any other cached object is returned as it is.
                        bool reload = (cachedStream != null && cachedStream
                            .ContentNotLoaded) & loadStream;
                        if (result == null || reload)
                        {
                            switch (entry.Type)
                            {
                                case 'n':
                                    reader.Seek(entry
                                        .Offset, SeekOrigin.Begin);
                                    // objectType is passed through to the parser unchanged; length
                                    // objects are loaded with "number".
                                    result = parser.ResolveCosObject(buffer, loadStream,
                                        objectType);
                                    PdfCosStream stream = result as PdfCosStream;
                                    if ((stream != null) && (stream
                                        .DataOffset > 0L) && (stream.InternalStream ==
                                        null) && loadStream)
                                    {
                                        // Stream data is read here only when /Length is indirect.
                                        // The length object is loaded first through this method,
                                        // which moves the reader, so the reader is sought back to
                                        // the data afterwards.
                                        PdfCosIndirectReference lengthReference = stream
                                            ["/Length"] as PdfCosIndirectReference;
                                        if (lengthReference != null)
                                        {
                                            PdfCosNumber length = LoadObject
                                                (lengthReference, handler, loadStream, "number")
                                                as PdfCosNumber;
                                            if (length != null)
                                            {
                                                reader.Seek(stream.DataOffset, SeekOrigin
                                                    .Begin);
                                                stream.InternalStream = parser.
                                                    ReadStreamData((int)length.Value, (int)
                                                    stream.LoadedObjectNumber, stream
                                                    .SequenceNumber, handler, buffer);
                                            }
                                        }
                                    }
                                    break;
                                case 'o':
                                    // The containing object stream is loaded as generation 0 of
                                    // the number stored in Offset.
                                    PdfCosIndirectReference streamReference = new PdfCosIndirectReference
                                        ((int)entry.Offset, 0);
                                    PdfCosStream objectStream = LoadObject(streamReference,
                                        handler) as PdfCosStream;
                                    if (objectStream != null)
                                    {
                                        // Unpacking fills the entries of all objects in that
                                        // stream at once. The object asked for is then read from
                                        // its own entry.
                                        LoadObjectStream(objectStream, (int)objectNumber);
                                        result = xrefEntries[objectNumber].ReferencedObject;
                                        PdfCosDictionary dictionary = result as PdfCosDictionary;
                                        if (dictionary != null)
                                        {
                                            // A plain dictionary is wrapped in a container that
                                            // carries the object number before it is cached.
                                            PdfCosDictionaryContainer container = new
                                                PdfCosDictionaryContainer(dictionary);
                                            container.LoadedObjectNumber = objectNumber;
                                            container.OriginalObjectNumber = objectNumber;
                                            xrefEntries[objectNumber].ReferencedObject =
                                                container;
                                            result = container;
                                        }
                                    }
                                    break;
                                case 'f':
                                    result = PdfCosNull.Instance;
                                    break;
                            }
                            // Whatever the result is gets cached; a null, from a failed parse or
                            // an unknown entry type, leaves the entry looking unloaded.
                            entry.ReferencedObject = result;
                        }
                    }
                }
            }
            return result;
        }

        private bool IsValidXrefRange(long first, long count, long limit)
        {
            // Example: first 10 and count 5 with limit 100 pass, while first 98 and count 5 fail
            // because 103 exceeds 100. The int.MaxValue test keeps later int casts of object
            // numbers in range.
            return (first >= 0L) && (count >= 0L) && (first + count <= limit) &&
                (first + count <= int.MaxValue);
        }

        private void LoadObjectStream(PdfCosStream objectStream, int index)
        {
            // /N is the number of objects in the stream and /First the position of the first
            // object in the decoded data.
            int count = objectStream.GetInt("/N", 0);
            int first = objectStream.GetInt("/First", 0);
            PdfBlockStream data = objectStream.DecodedStream as PdfBlockStream;
            // Each header pair needs at least one byte, so a count larger than the decoded data is
            // rejected before anything is allocated.
            if ((count < 0) || ((data != null) && (count > data.Length)))
            {
                throw new PdfInvalidDataException(string.Format(
                    "Object count {0} is out of range", count));
            }
            int[] numbers = new int[count];
            int[] offsets = new int[count];
            PdfCosParser streamParser = new PdfCosParser(data);
            PdfTokenType token = PdfTokenType.Null;
            // The header holds /N pairs of object number and offset; a token that is not a number
            // leaves its slot at 0.
            for (int i = 0; i < count; i++)
            {
                int length = streamParser.Parser.ReadToken(buffer, out
                    token);
                if (token == 0)
                {
                    numbers[i] = (int)PdfValueConverter.ParseNumber(buffer, 0,
                        length);
                }
                length = streamParser.Parser.ReadToken(buffer, out
                    token);
                if (token == 0)
                {
                    offsets[i] = (int)PdfValueConverter.ParseNumber(buffer, 0,
                        length);
                }
            }
            for (int j = 0; j < count; j++)
            {
                // Numbers must be at least 1 and index an existing slot, so a slot left at 0 above
                // throws here.
                if (numbers[j] < 1 || numbers[j] >=
                    xrefEntries.Length)
                {
                    throw new PdfInvalidDataException(string.Format(
                        "Object {0} is out of range (1..{1})", numbers[j],
                        xrefEntries.Length - 1));
                }
                // Offsets count from /First. Example: /First 40 and offset 12 put the object at
                // byte 52 of the decoded data.
                data.Seek(first + offsets[j], SeekOrigin
                    .Begin);
                PdfCosObject obj = streamParser.ParseDirectObject(buffer,
                    numbers[j]);
                // The parsed object is stored only when the entry says it lives in this very
                // stream, so an object redefined by a newer 'n' entry keeps that definition. A
                // matching entry has any value it already cached replaced.
                if (xrefEntries[numbers[j]].Type == 'o')
                {
                    if (xrefEntries[numbers[j]].Offset == objectStream.LoadedObjectNumber)
                    {
                        xrefEntries[numbers[j]].ReferencedObject =
                            obj;
                    }
                }
            }
        }

        internal void ResolveAllReferences()
        {
            // Replaces references inside every cached dictionary and array with loaded objects.
            // Loaded objects are not walked from here; each is handled when the loop reaches its
            // own entry, so objects loaded at lower numbers during the loop are not revisited.
            for (int i = 0; i < xrefEntries.Length; i++)
            {
                if (xrefEntries[i] != null)
                {
                    if (xrefEntries[i].ReferencedObject != null)
                    {
                        switch (xrefEntries[i].ReferencedObject.Type)
                        {
                            case PdfCosObjectType.Cos:
                            case PdfCosObjectType.Dictionary:
                                ResolveDictionary(xrefEntries[i].ReferencedObject as
                                    PdfCosDictionary);
                                break;
                            case PdfCosObjectType.Array:
                                ResolveArray(xrefEntries[i].ReferencedObject as
                                    PdfCosArray);
                                break;
                        }
                    }
                }
            }
            // Pages whose OriginalObjectNumber is 0 are resolved too, since the loop above reaches
            // objects only through xref entries.
            for (int j = 0; j < pages.Count; j++)
            {
                if (pages[j].OriginalObjectNumber == 0L)
                {
                    ResolveDictionary(pages[j]);
                }
            }
        }

        private void ResolveDictionary(PdfCosDictionary dictionary)
        {
            // Walks only direct dictionaries and arrays. Loaded values and Cos-typed values are
            // stored but not walked, so reference cycles do not cause endless recursion.
            foreach (string key in dictionary.Keys)
            {
                switch (dictionary[key].Type)
                {
                    case PdfCosObjectType.IndirectReference:
                        PdfCosObject resolved = LoadObject(dictionary[key]
                            as PdfCosIndirectReference, securityHandler);
                        // A reference that loads nothing becomes PdfCosNull, so the key stays
                        // present and holds no reference.
                        if (resolved == null)
                        {
                            resolved = PdfCosNull.Instance;
                        }
                        dictionary[key] = resolved;
                        break;
                    case PdfCosObjectType.Dictionary:
                        ResolveDictionary(dictionary[key] as PdfCosDictionary);
                        break;
                    case PdfCosObjectType.Array:
                        ResolveArray(dictionary[key] as PdfCosArray);
                        break;
                }
            }
        }

        private void ResolveArray(PdfCosArray array)
        {
            // Same rules as ResolveDictionary, applied to array items.
            for (int i = 0; i < array.Length; i++)
            {
                switch (array[i].Type)
                {
                    case PdfCosObjectType.IndirectReference:
                        PdfCosObject resolved = LoadObject(array[i] as
                            PdfCosIndirectReference, securityHandler);
                        if (resolved == null)
                        {
                            resolved = PdfCosNull.Instance;
                        }
                        array[i] = resolved;
                        break;
                    case PdfCosObjectType.Dictionary:
                        ResolveDictionary(array[i] as PdfCosDictionary);
                        break;
                    case PdfCosObjectType.Array:
                        ResolveArray(array[i] as PdfCosArray);
                        break;
                }
            }
        }

        internal int GetPageIndex(long objectNumber)
        {
            // Returns -1 for a number that is not a known leaf; indices follow the order in which
            // ResolvePageTree or LoadPageTree met the leaves.
            return pageObjectNumbers.IndexOf(objectNumber);
        }

        internal PdfCosDictionary FindPage(int pageNumber)
        {
            if ((pageNumber < 0) || (pageNumber >= pageCount))
            {
                throw new ArgumentOutOfRangeException("pageNumber");
            }
            // Starts from the loaded root that LoadPagesRoot stored in the catalog.
            PdfCosDictionary pagesRoot = catalog["/Pages"] as PdfCosDictionary;
            int current = 0;
            return FindPageInTree(pagesRoot, pageNumber, ref current);
        }

        private PdfCosDictionary FindPageInTree(PdfCosDictionary node, int pageNumber, ref
            int current)
        {
            // A node typed /Page, or one with no /Kids, is a leaf; it is returned when the running
            // counter has reached the page sought.
            if ((node.GetString("/Type", "") == "/Page") || (node["/Kids"] == null))
            {
                if (pageNumber == current)
                {
                    return node;
                }
            }
            // /Count defaults to 1, so a leaf counts as one page. A subtree that cannot hold the
            // page is skipped by adding its count to current. Example: with root kids A (/Count 3)
            // and B (/Count 2), page 4 skips A with current 3; inside B the first leaf moves
            // current to 4 and the second leaf is returned.
            int count = node.GetInt("/Count", 1);
            if ((pageNumber >= current) && (pageNumber < (current + count)))
            {
                PdfCosArray kids = node["/Kids"] as PdfCosArray;
                if (kids == null)
                {
                    PdfCosIndirectReference kidsReference = node["/Kids"] as
                        PdfCosIndirectReference;
                    if (kidsReference != null)
                    {
                        kids = LoadObject(kidsReference, securityHandler) as PdfCosArray;
                    }
                }
                if (kids == null)
                {
                    return null;
                }
                PdfCosDictionary kid = null;
                for (int i = 0; i < kids.Length;
                    i++)
                {
                    kid = kids[i] as PdfCosDictionary;
                    if (kid == null)
                    {
                        PdfCosIndirectReference kidReference = kids[i]
                            as PdfCosIndirectReference;
                        if (kidReference != null)
                        {
                            kid = LoadObject(kidReference, securityHandler)
                                as PdfCosDictionary;
                        }
                    }
                    // current carries over between siblings, so each kid starts counting where the
                    // previous one stopped.
                    kid = FindPageInTree(kid, pageNumber, ref current);
                    if (kid != null)
                    {
                        return kid;
                    }
                }
            }
            else
            {
                current = current + count;
            }
            return null;
        }

        private void ResolveReferences(PdfCosObject root, bool detach, bool loadStreams)
        {
            // Walks iteratively with an explicit stack, loading each reference found in a
            // dictionary or array and storing the result in its place. Only direct dictionaries
            // and arrays, and freshly loaded ones, are pushed. A value that is already a loaded
            // Cos object is not walked again, which ends reference cycles.
            Stack<PdfCosObject> pending = new Stack<PdfCosObject>();
            pending.Push(root);
            while (pending.Count > 0)
            {
                PdfCosObject current = pending.Pop();
                switch (current.Type)
                {
                    case PdfCosObjectType.Cos:
                    case PdfCosObjectType.Dictionary:
                        // With detach set, every Cos container walked has its loaded object number
                        // cleared and is marked modified.
                        if ((current.Type == PdfCosObjectType.Cos) && detach)
                        {
                            (current as PdfCosDictionaryContainer).LoadedObjectNumber = 0L;
                            (current as PdfCosDictionaryContainer).IsModified = true;
                        }
                        PdfCosDictionary dictionary = current as PdfCosDictionary;
                        string[] keys = dictionary.Keys;
                        for (int i = 0; i < keys.Length;
                            i++)
                        {
                            current = dictionary[keys[i]];
                            PdfCosObjectType type = current.Type;
                            // loadStreams decides whether stream data is read while the references
                            // are loaded.
                            if (type == PdfCosObjectType.IndirectReference)
                            {
                                current = LoadObject(current as
                                    PdfCosIndirectReference, securityHandler, loadStreams);
                                if (current != null)
                                {
                                    PdfCosObject original = dictionary[
                                        keys[i]];
                                    type = current.Type;
                                    dictionary[keys[i]] =
                                        current;
                                    if (current.Type == PdfCosObjectType.Cos)
                                    {
                                        type = PdfCosObjectType.Dictionary;
                                        string typeName = (current as PdfCosDictionary)
                                            .GetString("/Type", "");
                                        // Loaded /Page and /Pages objects are put back as
                                        // references and not walked, so following /Parent or an
                                        // annotation's page link does not pull in the page tree.
                                        if ((typeName == "/Page") || (typeName ==
                                            "/Pages"))
                                        {
                                            type = PdfCosObjectType.IndirectReference;
                                            dictionary[keys[i]] =
                                                original;
                                        }
                                    }
                                }
                            }
                            // Loaded Cos objects were switched to Dictionary above so that they
                            // are pushed and walked once.
                            if ((type == PdfCosObjectType.Array) || (type ==
                                PdfCosObjectType.Dictionary))
                            {
                                pending.Push(current);
                            }
                        }
                        // Replacing references is not counted as an edit.
                        dictionary.IsModified = false;
                        break;
                    case PdfCosObjectType.Array:
                        PdfCosArray array = current as PdfCosArray;
                        for (int j = 0; j < array.Length;
                            j++)
                        {
                            current = array[j];
                            PdfCosObjectType itemType = current.Type;
                            if (itemType == PdfCosObjectType.IndirectReference)
                            {
                                current = LoadObject(current as
                                    PdfCosIndirectReference, securityHandler, loadStreams);
                                if (current != null)
                                {
                                    if (current.Type == PdfCosObjectType.Cos)
                                    {
                                        // In arrays only /Page objects stay as references; a
                                        // loaded /Pages object is stored and walked.
                                        if ((current as PdfCosDictionary).GetString
                                            ("/Type", "") != "/Page")
                                        {
                                            array[j] = current;
                                            itemType = PdfCosObjectType.Dictionary;
                                        }
                                    }
                                    else
                                    {
                                        itemType = current.Type;
                                        array[j] = current;
                                    }
                                }
                            }
                            if ((itemType == PdfCosObjectType.Array) || (itemType ==
                                PdfCosObjectType.Dictionary))
                            {
                                pending.Push(current);
                            }
                        }
                        array.IsModified = false;
                        break;
                }
            }
        }

        internal bool RecoverXref(long offset)
        {
            reader.Position = offset;
            long start = reader.Position;
            reader.Read(buffer, 0, 1024);
            reader.Position = start;
            byte[] header = { (byte)'%', (byte)'P', (byte)'D', (byte)'F', (byte)'-', };
            int headerOffset = PdfSyntaxHelper.IndexOf(buffer, 0, header);
            if (headerOffset >= 0)
            {
                // Scanning starts after "%PDF-" and three version bytes, 8 bytes in all; without a
                // header it starts at offset.
                reader.Position = start + headerOffset + 8L;
            }
            PdfCosObject encrypt = null;
            PdfCosObject id = null;
            PdfCosObject root = null;
            PdfCosObject info = null;
            PdfCosObject prev = null;
            long tokenPosition = 0L;
            long previousNumber = 0L;
            long maxObjectNumber = 0L;
            long lastNumber = 0L;
            long previousPosition = 0L;
            long lastPosition = 0L;
            List<long[]> objects = new List<long[]>();
            int length = 0;
            PdfTokenType token;
            // Scans the rest of the file token by token. It remembers the last two numbers and
            // where each started, and an obj keyword after them records object number, generation
            // and the position of the number. Example: "12 0 obj" at byte 500 records [12, 0,
            // 500].
            do
            {
                tokenPosition = reader.Position;
                length = parser.Parser.ReadToken(buffer, out
                    token);
                if (token == 0)
                {
                    previousPosition = lastPosition;
                    previousNumber = lastNumber;
                    lastPosition = tokenPosition;
                    lastNumber = (int)PdfValueConverter.ParseNumber(buffer, 0, length);
                }
                if (token == PdfTokenType.Obj)
                {
                    // Object numbers past the file length are not recorded, but the object is
                    // still read so the scan stays in step.
                    if (IsValidXrefRange(previousNumber, 1L, reader.Length))
                    {
                        long[] objectInfo = { previousNumber, lastNumber, previousPosition, };
                        objects.Add(objectInfo);
                        if (previousNumber > maxObjectNumber)
                        {
                            maxObjectNumber = previousNumber;
                        }
                    }
                    // ReadRecoveredObject reads the object's dictionary and skips stream data, so
                    // the scan does not tokenize it.
                    PdfCosDictionary dictionary = ReadRecoveredObject(ref encrypt, ref
                        id);
                    if (dictionary != null)
                    {
                        // Each xref-stream dictionary, like each trailer dictionary below,
                        // produces a synthetic trailer holding the values seen so far, with /Size
                        // one above the largest number recorded so far. It is inserted at the
                        // front, so trailers[0] ends up as the last one found in the file.
                        if (dictionary.GetKeyValueAsString(PdfNames.Type, "") == "/XRef")
                        {
                            if (dictionary[PdfNames.Encrypt] != null)
                            {
                                encrypt = dictionary[PdfNames.Encrypt];
                            }
                            if (dictionary[PdfNames.ID] != null)
                            {
                                id = dictionary[PdfNames.ID];
                            }
                            if (dictionary[PdfNames.Root] != null)
                            {
                                root = dictionary[PdfNames.Root];
                            }
                            if (dictionary[PdfNames.Info] != null)
                            {
                                info = dictionary[PdfNames.Info];
                            }
                            if (dictionary[PdfNames.Prev] != null)
                            {
                                prev = dictionary[PdfNames.Prev];
                            }
                            PdfCosStream trailer = new PdfCosStream();
                            trailer[PdfNames.Size] = new PdfCosNumber((double)(maxObjectNumber + 1));
                            trailer[PdfNames.Root] = root;
                            trailer[PdfNames.Encrypt] = encrypt;
                            trailer[PdfNames.Info] = info;
                            trailer[PdfNames.Prev] = prev;
                            trailer[PdfNames.ID] = id;
                            trailers.Insert(0, trailer);
                        }
                    }
                }
                // A dictionary reached at the top level, outside any object, is taken as a trailer
                // dictionary.
                if (token == PdfTokenType.DictionaryStart)
                {
                    PdfCosDictionary trailerDictionary = parser.ParseDictionary(buffer, 0, 0);
                    if (trailerDictionary[PdfNames.Encrypt] != null)
                    {
                        encrypt = trailerDictionary[PdfNames.Encrypt];
                    }
                    if (trailerDictionary[PdfNames.ID] != null)
                    {
                        id = trailerDictionary[PdfNames.ID];
                    }
                    if (trailerDictionary[PdfNames.Root] != null)
                    {
                        root = trailerDictionary[PdfNames.Root];
                    }
                    if (trailerDictionary[PdfNames.Info] != null)
                    {
                        info = trailerDictionary[PdfNames.Info];
                    }
                    if (trailerDictionary[PdfNames.Prev] != null)
                    {
                        prev = trailerDictionary[PdfNames.Prev];
                    }
                    PdfCosStream trailer = new PdfCosStream();
                    trailer[PdfNames.Size] = new PdfCosNumber((double)(maxObjectNumber + 1));
                    trailer[PdfNames.Root] = root;
                    trailer[PdfNames.Encrypt] = encrypt;
                    trailer[PdfNames.Info] = info;
                    trailer[PdfNames.Prev] = prev;
                    trailer[PdfNames.ID] = id;
                    trailers.Insert(0, trailer);
                }
                // Skipping one byte guarantees progress past bytes the tokenizer rejects.
                if (token == PdfTokenType.Invalid)
                {
                    reader.ReadByte();
                }
            }
            while (token != PdfTokenType.EndOfFile);
            // Sized after the scan, from the largest number recorded.
            EnsureXrefCapacity(maxObjectNumber + 1);
            // Entries are built in file order, so a number defined more than once keeps its last
            // definition.
            for (int i = 0; i < objects.Count;
                i++)
            {
                long[] objectInfo = objects[i];
                previousNumber = objectInfo[0];
                lastNumber = objectInfo[1];
                previousPosition = objectInfo[2];
                xrefEntries[previousNumber] = new PdfXrefEntry(previousPosition, (int)
                    lastNumber, 'n');
            }
            // Entry 0 is always set as free, replacing any object recorded as number 0; the method
            // always returns true.
            xrefEntries[0] = new PdfXrefEntry(0L, 65536, 'f');
            return true;
        }

        private PdfCosDictionary ReadRecoveredObject(ref PdfCosObject encrypt, ref PdfCosObject
            id)
        {
            long streamLength = 0L;
            long dataStart = 0L;
            PdfCosDictionary result = null;
            PdfTokenType token;
            // Reads the first token after obj; only a dictionary is parsed, and any other value is
            // passed over by the token loop below.
            parser.Parser.ReadToken(buffer, out token);
            string subtype;
            if (token == PdfTokenType.DictionaryStart)
            {
                result = parser.ParseDictionary(buffer, 0, 0);
                if (result == null)
                {
                    throw new PdfInvalidDataException("Cannot parse dictionary.");
                }
                // The /Encrypt and /ID of an xref stream are passed back through the ref
                // parameters as well as read again by the caller.
                if (result.GetString("/Type", "") == "/XRef")
                {
                    if (result[PdfNames.Encrypt] != null)
                    {
                        encrypt = result[PdfNames.Encrypt];
                    }
                    if (result[PdfNames.ID] != null)
                    {
                        id = result[PdfNames.ID];
                    }
                }
                subtype = result.GetString("/Subtype", "");
                // When /Length gives 0 and is indirect, or the object is an image, the length
                // becomes 1 so the end-marker search below runs; a direct 0 on other objects skips
                // nothing.
                streamLength = result.GetInt("/Length", 0);
                if (streamLength == 0L)
                {
                    if ((result["/Length"] is PdfCosIndirectReference) || (subtype == "/Image"))
                    {
                        streamLength++;
                    }
                }
            }
            long position = parser.Stream.Position;
            parser.Parser.ReadToken(buffer, out token);
            // A number token right after the dictionary makes the method put the position back, so
            // the main scan reads that token itself, and return the dictionary.
            if ((token == 0) && (result != null))
            {
                parser.Stream.Position = position;
                return result;
            }
            while ((token != PdfTokenType.Stream) && (token != PdfTokenType
                .EndObj) && (token != PdfTokenType.Invalid) && (token !=
                PdfTokenType.EndOfFile))
            {
                parser.Parser.ReadToken(buffer, out token);
            }
            if (token == PdfTokenType.Stream)
            {
                // The byte after the stream keyword is consumed, and an LF that follows a CR is
                // consumed too.
                int c = reader.ReadByte();
                if (c == 13)
                {
                    c = reader.Peek();
                    if (c == 10)
                    {
                        reader.ReadByte();
                    }
                }
                dataStart = reader.Position;
                if (streamLength > 0L)
                {
                    // The stated length is tried first: if it lands on endstream, the reader is
                    // left after that keyword.
                    reader.Position = dataStart + streamLength;
                    parser.Parser.ReadToken(buffer, out token);
                    if (token != PdfTokenType.EndStream)
                    {
                        reader.Position = dataStart;
                        byte[] endStream = { (byte)'e', (byte)'n', (byte)'d', (byte)'s', (byte)'t', (byte)'r',
                            (byte)'e', (byte)'a', (byte)'m', };
                        byte[] endObject = { (byte)'e', (byte)'n', (byte)'d', (byte)'o', (byte)'b', (byte)'j', };
                        int markerLength = endObject.Length;
                        reader.Read(buffer, 0, markerLength);
                        // Otherwise the data is scanned byte by byte from its start through a
                        // sliding window the length of endobj, 6 bytes. The window stops at the
                        // first six bytes of endstream as well as at endobj, and the reader is
                        // left just after the match.
                        while (!PdfSyntaxHelper.BytesEqual(buffer, 0, endStream, 0,
                            markerLength) && !PdfSyntaxHelper.BytesEqual(buffer, 0,
                            endObject, 0, markerLength))
                        {
                            c = reader.ReadByte();
                            if (c == -1)
                            {
                                break;
                            }
                            for (int i = 0; i < markerLength - 1;
                                i++)
                            {
                                buffer[i] = buffer[i + 1];
                            }
                            buffer[markerLength - 1] = (byte)c;
                        }
                    }
                }
            }
            return result;
        }

        internal void ReloadCatalog()
        {
            PdfCosIndirectReference rootReference = trailers[0]["/Root"] as PdfCosIndirectReference;
            if (rootReference != null)
            {
                PdfXrefEntry entry = XrefEntries[rootReference.ObjectNumber];
                // Rebuilds the catalog from the object already cached for /Root without parsing it
                // again, so that entry must exist and be loaded.
                catalog = new CatalogDictionary(entry.ReferencedObject as PdfCosDictionary);
            }
        }
    }
}
