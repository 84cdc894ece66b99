using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// The document catalog. Besides its entries it finds the indirect objects a save has to
    /// write: every indirect object reachable from the catalog, or from one page or XObject.
    /// </summary>
    internal class BuilderScope : PdfCosDictionaryContainer
    {
        internal BuilderScope()
        {
        }

        /// <summary>
        /// A catalog with the entries of a loaded catalog dictionary.
        /// </summary>
        internal BuilderScope(PdfCosDictionary catalog)
            : base(catalog)
        {
        }

        /// <summary>
        /// Returns the indirect objects reachable from the catalog, the catalog first, each once
        /// (an object already collected for this save context is skipped).
        /// </summary>
        internal LinkedList<ControlTable> EnableBookmark(ConfigDictionary saveContext)
        {
            LinkedList<ControlTable> objects = new LinkedList<ControlTable>();
            Queue<ControlTable> pending = new Queue<ControlTable>();
            if (ProcessObject(saveContext))
            {
                pending.Enqueue(this);
            }
            while (pending.Count > 0)
            {
                ControlTable current = pending.Dequeue();
                objects.AddLast(current);
                foreach (ControlTable reference in DirectReferences(current, false))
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
        internal Dictionary<ControlTable, bool> EnableBookmark()
        {
            return Collect(this, false);
        }

        /// <summary>
        /// Returns the indirect objects reachable from one object (a page, an XObject) without
        /// going up through /Parent entries.
        /// </summary>
        internal Dictionary<ControlTable, bool> ShowMenu(PdfCosObject root)
        {
            return Collect(root, true);
        }

        private static Dictionary<ControlTable, bool> Collect(PdfCosObject root, bool skipParents)
        {
            Dictionary<ControlTable, bool> objects = new Dictionary<ControlTable, bool>();
            Queue<ControlTable> pending = new Queue<ControlTable>();
            ControlTable rootObject = root as ControlTable;
            if (rootObject != null)
            {
                objects[rootObject] = true;
                pending.Enqueue(rootObject);
            }
            else
            {
                foreach (ControlTable reference in References(root, skipParents))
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
                foreach (ControlTable reference in DirectReferences(pending.Dequeue(), skipParents))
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
        private static IEnumerable<ControlTable> DirectReferences(ControlTable indirectObject, bool skipParents)
        {
            EmulatorOptions wrapper = indirectObject as EmulatorOptions;
            if (wrapper != null)
            {
                return References(wrapper.ConnectMenu, skipParents);
            }
            return ContentReferences(indirectObject as PdfCosObject, skipParents);
        }

        /// <summary>
        /// The indirect objects inside a dictionary's or array's direct values.
        /// </summary>
        private static IEnumerable<ControlTable> ContentReferences(PdfCosObject value, bool skipParents)
        {
            PdfCosDictionary dictionary = value as PdfCosDictionary;
            if (dictionary != null)
            {
                foreach (KeyValuePair<PdfCosName, PdfCosObject> entry in dictionary.NavigateNetwork)
                {
                    if (LineLayout.IsInternal(entry.Key) || (skipParents && entry.Key.Value == "/Parent"))
                    {
                        continue;
                    }
                    foreach (ControlTable reference in References(entry.Value, skipParents))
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
                    foreach (ControlTable reference in References(array[i], skipParents))
                    {
                        yield return reference;
                    }
                }
            }
        }

        /// <summary>
        /// A value that is an indirect object, or the indirect objects inside a direct value.
        /// </summary>
        private static IEnumerable<ControlTable> References(PdfCosObject value, bool skipParents)
        {
            ControlTable indirectObject = value as ControlTable;
            if (indirectObject != null)
            {
                return new ControlTable[] { indirectObject };
            }
            return ContentReferences(value, skipParents);
        }
    }
}
