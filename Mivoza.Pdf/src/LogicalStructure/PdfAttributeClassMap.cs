using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents attribute class mapping dictionary.
    /// </summary>
    public class PdfAttributeClassMap
    {
        #region Fields

        private PdfCosDictionary cosDictionary;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfAttributeClassMap class.
        /// </summary>
        public PdfAttributeClassMap()
        {
            cosDictionary = new PdfCosDictionaryContainer();
        }

        #endregion Constructors

        #region Internal constructors

        internal PdfAttributeClassMap(PdfCosDictionary dictionary)
        {
            this.cosDictionary = dictionary;
        }

        #endregion Internal constructors

        #region Public properties

        /// <summary>
        /// Gets underlying Cos dictionary, that holds attribute class map.
        /// </summary>
        public PdfCosDictionary CosDictionary => cosDictionary;

        #endregion Public properties

        #region Public functions

        /// <summary>
        /// Creates mapping of attribute class name into to attribute.
        /// </summary>
        /// <param name="name">Name of attribute class.</param>
        /// <param name="attribute">Attribute mapped.</param>
        public void CreateMapping(string name, PdfStructureElementAttribute attribute)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            if (attribute == null)
            {
                throw new ArgumentNullException("attribute");
            }

            // Class names are normalised the same way as in the class collection: trimmed,
            // slash-prefixed and encoded, so both resolve the same key.
            name = name.Trim();
            if (!name.StartsWith("/"))
            {
                name = "/" + name;
            }
            name = PdfSyntaxHelper.EscapeName(name, true);
            cosDictionary[name] = attribute.CosDictionary;
        }

        /// <summary>
        /// Creates mapping of attribute class name into to attribute.
        /// </summary>
        /// <param name="name">Name of attribute class.</param>
        /// <param name="attributes">Attributes mapped.</param>
        public void CreateMapping(string name, PdfStructureElementAttributeCollection attributes)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            if (attributes == null)
            {
                throw new ArgumentNullException("attribute");
            }

            name = name.Trim();
            if (!name.StartsWith("/"))
            {
                name = "/" + name;
            }
            name = PdfSyntaxHelper.EscapeName(name, true);
            // A collection is mapped through its underlying array, unlike the single-attribute
            // overload.
            cosDictionary[name] = attributes.CosArray;
        }

        /// <summary>
        /// Removes mapping of attribute class with the specifed name.
        /// </summary>
        /// <param name="name">Name of attribute class to remove.</param>
        public void RemoveMapping(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            name = name.Trim();
            if (!name.StartsWith("/"))
            {
                name = "/" + name;
            }
            name = PdfSyntaxHelper.EscapeName(name, true);
            // Removing a name that has no mapping is left to RemoveKey.
            cosDictionary.RemoveKey(name);
        }

        /// <summary>
        /// Gets names of all configured attribute classes.
        /// </summary>
        /// <returns>Array of attribute class names.</returns>
        public string[] GetNames()
        {
            // Each key has its first character cut off, which drops the leading slash.
            var names = cosDictionary.Keys;

            for (var i = 0; i < names.Length; i++)
            {
                names[i] = names[i].Substring(1);
            }

            return names;
        }

        #endregion Public functions
    }
}
