using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents a dictionary object which specifies a mapping between structure type name.
    /// </summary>
    public class PdfRoleMap
    {
        #region Constructors

        /// <summary>
        /// Initializes new instance of <see cref="PdfRoleMap"/>.
        /// </summary>
        public PdfRoleMap()
        {
            _container = new PdfCosDictionaryContainer();
        }
        #endregion

        #region Static Fields

        #endregion

        #region Static Constructors

        #endregion

        #region Fields
        PdfCosDictionary _container;

        #endregion

        #region Events

        #endregion

        #region Constructors

        internal PdfRoleMap(PdfCosDictionary dictionary)
        {
            _container = dictionary;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the COS dictionary of this instance.
        /// </summary>
        /// <value>The COS dictionary of this instance.</value>
        internal PdfCosDictionary CosDictionary { get { return _container; } }


        /// <summary>
        /// Gets array of all key strings in the dictionary.
        /// </summary>
        /// <value>Array of all key strings in the dictionary.</value>
        public string[] Keys
        {
            get
            {
                // Each key is stored with a leading slash, which is stripped here, so a stored
                // "/Chapter" comes back as "Chapter".
                var kArr = _container.Keys;
                for (int index = 0; index < kArr.Length; ++index)
                    kArr[index] = kArr[index].Substring(1);
                return kArr;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets or sets value or name of the value specified by key.
        /// </summary>
        /// <param name="structureType">The key of a custom structure type.</param>
        /// <returns>The value or name of the value specified by key.</returns>
        public string this[string structureType]
        {
            get
            {
                if (structureType == null)
                    throw new ArgumentNullException("structureType cannot be null.");

                // Prepends the slash itself, so a caller passing "/Chapter" would look up
                // "//Chapter" rather than "Chapter".
                var value = _container.GetString("/" + structureType, null);
                // The stored name's leading slash is dropped before conversion; a missing key
                // yields null.
                return value != null ? PdfSyntaxHelper.UnescapeName(value.Substring(1)) : null;
            }
            set
            {
                if (structureType == null)
                    throw new ArgumentNullException("structureType cannot be null.");
                // Unlike the getter, the setter accepts the key with or without its leading slash.
                if (!structureType.StartsWith("/"))
                    structureType = "/" + structureType;
                var prefix = "/";
                var isAbsolute = false;
                // A value that already starts with a slash gets no extra prefix and is passed to
                // CloneBuilder as absolute; any other value gets one slash added.
                if (value != null && value.StartsWith("/"))
                {
                    prefix = "";
                    isAbsolute = true;
                }
                if (value != null)
                    _container[structureType] = new PdfCosName(prefix + PdfSyntaxHelper.EscapeName(value, isAbsolute));
                else
                    _container[structureType] = null;
            }
        }
        #endregion


        #region Static Methods

        #endregion
    }
}
