using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents a content item that is a reference to a PDF object.
    /// </summary>
    public class PdfObjectReference : IPdfStructureElementContent
    {
        #region Constructors

        /// <summary>
        /// Initializes new instance of <see cref="PdfObjectReference"/>.
        /// </summary>
        public PdfObjectReference()
        {
            // A new reference always carries the OBJR type entry, so the dictionary identifies
            // itself as an object reference even before a page or object is set.
            _content = new PdfCosDictionaryContainer();
            _content[PdfNames.Type] = PdfNames.OBJR;
        }
        #endregion

        #region Static Fields

        #endregion

        #region Static Constructors

        #endregion

        #region Fields
        PdfCosDictionary _content;
        PdfPage _page;
        #endregion

        #region Events

        #endregion

        #region Constructors

        internal PdfObjectReference(PdfCosDictionary dictionary)
        {
            // The given dictionary is wrapped as is, with no type entry added, and the page field
            // stays null until the setter runs.
            _content = dictionary;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the COS dictionary of this instance.
        /// </summary>
        /// <value>The COS dictionary of this instance.</value>
        public PdfCosObject CosContent
        {
            get { return _content; }
        }


        /// <summary>
        /// Gets and sets a page which provide a reference to the logical’s structure object destination.
        /// </summary>
        /// <value>A page which provide a reference to the logical’s structure object destination or null if it is not set.</value>
        public PdfPage Page
        {
            get { return _page; }
            set
            {
                _page = value;
                // Keeps the cached page and the Pg entry in step; assigning null clears the entry
                // as well as the field.
                _content[PdfNames.Pg] = _page == null ? null : _page.CosDictionary;
            }
        }

        /// <summary>
        /// Gets or sets a reference to the referenced object.
        /// </summary>
        /// <value>A reference to the referenced object.</value>
        public PdfCosDictionaryContainer Stream
        {
            // Returns null when the Obj entry is missing or holds something other than a
            // dictionary container.
            get { return _content[PdfNames.Obj] as PdfCosDictionaryContainer; }
            set { _content[PdfNames.Obj] = value; }
        }
        #endregion

        #region Methods

        #endregion

        #region Static Methods

        #endregion
    }
}
