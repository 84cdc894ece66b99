using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents element identifier dictionary.
    /// </summary>
    public class PdfIdMap
    {
        #region Fields

        /// <summary>
        /// A cache of elements assigned or looked up through this instance. It starts empty even
        /// when read from a file; the getter then finds the id in the name tree.
        /// </summary>
        private Dictionary<string, PdfStructureElement> elements;
        private PdfNameTree idTree;
        private PdfFixedDocument document;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfIdMap class.
        /// </summary>
        public PdfIdMap()
        {
            idTree = new PdfNameTree();
            elements = new Dictionary<string, PdfStructureElement>();
        }

        #endregion Constructors

        #region Internal constructors

        internal PdfIdMap(PdfCosDictionary dictionary, PdfFixedDocument document)
        {
            idTree = new PdfNameTree(dictionary);
            this.elements = new Dictionary<string, PdfStructureElement>();
            this.document = document;
        }

        #endregion Internal constructors

        #region Internal properties

        internal PdfCosObject CosObject => idTree.CosDictionary;

        #endregion Internal properties

        #region Public properties

        /// <summary>
        /// Gets or sets element
        /// </summary>
        /// <param name="identifier">Identifier of the element to get/set.</param>
        /// <returns>Element holding the provided identifier or null if not found.</returns>
        public PdfStructureElement this[string identifier]
        {
            get
            {
                if (identifier == null)
                {
                    throw new ArgumentNullException("identifier cannot be null.");
                }

                PdfStructureElement elem = null;
                if (elements.ContainsKey(identifier))
                {
                    elem = elements[identifier];
                }
                else
                {
                    // An id read from the file maps to the element already loaded for its
                    // dictionary, or to a new element over that dictionary.
                    PdfCosDictionary elementDictionary = idTree.Find(identifier) as PdfCosDictionary;
                    if (elementDictionary != null)
                    {
                        if (!document.StructureElements.TryGetValue(elementDictionary, out elem))
                        {
                            elem = new PdfStructureElement(elementDictionary, document);
                        }
                        elements[identifier] = elem;
                    }
                }

                return elem;
            }

            set
            {
                if (identifier == null)
                {
                    throw new ArgumentNullException("identifier cannot be null.");
                }

                // A null value removes the id from both the cache and the underlying object.
                if (value != null)
                {
                    elements[identifier] = value;
                    idTree.Add(identifier, value.CosDictionary);
                }
                else
                {
                    elements.Remove(identifier);
                    idTree.Remove(identifier);
                }
            }
        }

        #endregion Public properties
    }
}
