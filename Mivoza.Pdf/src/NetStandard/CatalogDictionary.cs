using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// The document catalog. Besides its entries it finds the indirect objects a save has to
    /// write: every indirect object reachable from the catalog, or from one page or XObject.
    /// </summary>
    internal class CatalogDictionary : PdfCosDictionaryContainer
    {
        internal CatalogDictionary()
        {
        }

        /// <summary>
        /// A catalog with the entries of a loaded catalog dictionary.
        /// </summary>
        internal CatalogDictionary(PdfCosDictionary catalog)
            : base(catalog)
        {
        }

        /// <summary>
        /// Returns the indirect objects reachable from the catalog, the catalog first, each once
        /// (an object already collected for this save context is skipped).
        /// </summary>
        internal LinkedList<IIndirectObject> CollectIndirectObjects(SaveContext saveContext)
        {
            LinkedList<IIndirectObject> objects = new LinkedList<IIndirectObject>();
            Queue<IIndirectObject> pending = new Queue<IIndirectObject>();
            if (ProcessObject(saveContext))
            {
                pending.Enqueue(this);
            }
            while (pending.Count > 0)
            {
                IIndirectObject current = pending.Dequeue();
                objects.AddLast(current);
                foreach (IIndirectObject reference in DirectReferences(current, false))
                {
                    if (reference.ProcessObject(saveContext))
                    {
                        pending.Enqueue(reference);
                    }
                }
            }
            return objects;
        }

        /// <summary>
        /// Returns the indirect objects reachable from the catalog, the catalog first.
        /// </summary>
        internal Dictionary<IIndirectObject, bool> CollectIndirectObjects()
        {
            return Collect(this, false);
        }

        /// <summary>
        /// Returns the indirect objects reachable from one object (a page, an XObject) without
        /// going up through /Parent entries.
        /// </summary>
        internal Dictionary<IIndirectObject, bool> CollectIndirectObjectsFrom(PdfCosObject root)
        {
            return Collect(root, true);
        }

        private static Dictionary<IIndirectObject, bool> Collect(PdfCosObject root, bool skipParents)
        {
            Dictionary<IIndirectObject, bool> objects = new Dictionary<IIndirectObject, bool>();
            Queue<IIndirectObject> pending = new Queue<IIndirectObject>();
            IIndirectObject rootObject = root as IIndirectObject;
            if (rootObject != null)
            {
                objects[rootObject] = true;
                pending.Enqueue(rootObject);
            }
            else
            {
                foreach (IIndirectObject reference in References(root, skipParents))
                {
                    if (!objects.ContainsKey(reference))
                    {
                        objects[reference] = true;
                        pending.Enqueue(reference);
                    }
                }
            }
            while (pending.Count > 0)
            {
                foreach (IIndirectObject reference in DirectReferences(pending.Dequeue(), skipParents))
                {
                    if (!objects.ContainsKey(reference))
                    {
                        objects[reference] = true;
                        pending.Enqueue(reference);
                    }
                }
            }
            return objects;
        }

        /// <summary>
        /// The indirect objects named in the content of an indirect object.
        /// </summary>
        private static IEnumerable<IIndirectObject> DirectReferences(IIndirectObject indirectObject, bool skipParents)
        {
            IndirectObjectWrapper wrapper = indirectObject as IndirectObjectWrapper;
            if (wrapper != null)
            {
                return References(wrapper.WrappedObject, skipParents);
            }
            return ContentReferences(indirectObject as PdfCosObject, skipParents);
        }

        /// <summary>
        /// The indirect objects inside a dictionary's or array's direct values.
        /// </summary>
        private static IEnumerable<IIndirectObject> ContentReferences(PdfCosObject value, bool skipParents)
        {
            PdfCosDictionary dictionary = value as PdfCosDictionary;
            if (dictionary != null)
            {
                foreach (KeyValuePair<PdfCosName, PdfCosObject> entry in dictionary.Entries)
                {
                    if (PrivateNames.IsInternal(entry.Key) || (skipParents && entry.Key.Value == "/Parent"))
                    {
                        continue;
                    }
                    foreach (IIndirectObject reference in References(entry.Value, skipParents))
                    {
                        yield return reference;
                    }
                }
            }
            PdfCosArray array = value as PdfCosArray;
            if (array != null)
            {
                for (int i = 0; i < array.Length; i++)
                {
                    foreach (IIndirectObject reference in References(array[i], skipParents))
                    {
                        yield return reference;
                    }
                }
            }
        }

        /// <summary>
        /// A value that is an indirect object, or the indirect objects inside a direct value.
        /// </summary>
        private static IEnumerable<IIndirectObject> References(PdfCosObject value, bool skipParents)
        {
            IIndirectObject indirectObject = value as IIndirectObject;
            if (indirectObject != null)
            {
                return new IIndirectObject[] { indirectObject };
            }
            return ContentReferences(value, skipParents);
        }
    }
}
