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
        /// A cache of elements assigned through this instance. It starts empty even when read from
        /// a file, so the getter only finds ids that have been set here.
        /// </summary>
        private Dictionary<string, PdfStructureElement> elements;
        private PdfNameTree idTree;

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

        internal PdfIdMap(PdfCosDictionary dictionary)
        {
            idTree = new PdfNameTree(dictionary);
            this.elements = new Dictionary<string, PdfStructureElement>();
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
