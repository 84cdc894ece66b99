using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Destinations
{
    /// <summary>
    /// The named destinations of a document: the /Dests name tree of the catalog's /Names
    /// dictionary (and the older /Dests dictionary of the catalog when reading). Added
    /// destinations are written into the name tree.
    /// </summary>
    public class PdfNamedDestinationCollection
    {
        private readonly List<PdfNamedDestination> items = new List<PdfNamedDestination>();
        private readonly PdfCosDictionary catalog;
        private Dictionary<string, PdfNamedDestination> lookup;

        /// <summary>
        /// Reads the named destinations of the catalog. With fast lookup on, the name indexer uses
        /// a dictionary instead of a linear search.
        /// </summary>
        internal PdfNamedDestinationCollection(PdfCosDictionary catalog, bool enableFastLookup)
        {
            this.catalog = catalog;
            if (enableFastLookup)
            {
                lookup = new Dictionary<string, PdfNamedDestination>(StringComparer.Ordinal);
            }
            if (catalog == null)
            {
                return;
            }
            PdfCosDictionary names = catalog[PdfNames.Names] as PdfCosDictionary;
            if (names != null)
            {
                PdfCosDictionary tree = names[PdfNames.Dests] as PdfCosDictionary;
                if (tree != null)
                {
                    ReadNameTree(tree, 0);
                }
            }
            PdfCosDictionary dests = catalog[PdfNames.Dests] as PdfCosDictionary;
            if (dests != null)
            {
                foreach (string key in dests.Keys)
                {
                    AddLoaded(new PdfCosName(key), dests[key]);
                }
            }
        }

        /// <summary>
        /// Gets the number of named destinations.
        /// </summary>
        public int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// Gets the named destination at the index.
        /// </summary>
        public PdfNamedDestination this[int index]
        {
            get { return items[index]; }
        }

        /// <summary>
        /// Adds a named destination and binds its name to its destination in the name tree.
        /// </summary>
        public void Add(PdfNamedDestination namedDestination)
        {
            if (namedDestination == null)
            {
                throw new ArgumentNullException("namedDestination");
            }
            items.Add(namedDestination);
            if (lookup != null && namedDestination.Name != null)
            {
                lookup[namedDestination.Name] = namedDestination;
            }
            if (catalog != null && namedDestination.Name != null && namedDestination.Destination != null)
            {
                GetTree(true).Add(namedDestination.Name, namedDestination.Destination.DestinationArray);
            }
        }

        private PdfNameTree GetTree(bool create)
        {
            PdfCosDictionary names = catalog[PdfNames.Names] as PdfCosDictionary;
            if (names == null)
            {
                if (!create)
                {
                    return null;
                }
                names = new PdfCosDictionary();
                catalog[PdfNames.Names] = names;
            }
            PdfCosDictionary tree = names[PdfNames.Dests] as PdfCosDictionary;
            if (tree == null)
            {
                if (!create)
                {
                    return null;
                }
                PdfNameTree resolver = new PdfNameTree();
                names[PdfNames.Dests] = resolver.CosDictionary;
                return resolver;
            }
            return new PdfNameTree(tree);
        }

        private void ReadNameTree(PdfCosDictionary node, int depth)
        {
            // A malformed tree that loops back on itself is cut off.
            if (node == null || depth > 64)
            {
                return;
            }
            PdfCosArray pairs = node[PdfNames.Names] as PdfCosArray;
            if (pairs != null)
            {
                for (int i = 0; i + 1 < pairs.Length; i += 2)
                {
                    AddLoaded(pairs[i], pairs[i + 1]);
                }
            }
            PdfCosArray kids = node[PdfNames.Kids] as PdfCosArray;
            if (kids != null)
            {
                for (int i = 0; i < kids.Length; i++)
                {
                    ReadNameTree(kids[i] as PdfCosDictionary, depth + 1);
                }
            }
        }

        private void AddLoaded(PdfCosObject name, PdfCosObject value)
        {
            if (!(name is PdfCosString) && !(name is PdfCosName))
            {
                return;
            }
            // The value is the destination array, or a dictionary holding it under /D.
            PdfCosArray array = value as PdfCosArray;
            if (array == null && value is PdfCosDictionary dictionary)
            {
                array = dictionary[PdfNames.D] as PdfCosArray;
            }
            PdfNamedDestination namedDestination = new PdfNamedDestination();
            namedDestination.NameObject = name;
            if (array != null && array.Length > 0)
            {
                if (array[0] is PdfCosNumber)
                {
                    namedDestination.Destination = new PdfPageNumberDestination(array);
                }
                else
                {
                    namedDestination.Destination = new PdfPageDirectDestination(array);
                }
            }
            items.Add(namedDestination);
            if (lookup != null && namedDestination.Name != null)
            {
                lookup[namedDestination.Name] = namedDestination;
            }
        }
    }
}
