using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents marked content referense.
    /// </summary>
    public class PdfMarkedContentReference : IPdfStructureElementContent
    {
        #region Fields

        private PdfCosDictionary cosDictionary;
        private PdfPage page;
        private PdfFormXObject formXObject;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfMarkedContentReference class.
        /// </summary>
        public PdfMarkedContentReference()
        {
            cosDictionary = new PdfCosDictionaryContainer();
            cosDictionary[PdfNames.Type] = PdfNames.MCR;
        }

        #endregion Constructors

        #region Internal constructors

        /// <summary>
        /// The page is set only when Pg refers to a page found in the document's page list;
        /// otherwise Page stays null.
        /// </summary>
        internal PdfMarkedContentReference(PdfCosDictionary dictionary, PdfFixedDocument document)
        {
            this.cosDictionary = dictionary;

            // look up page if any
            var pg = dictionary[PdfNames.Pg] as PdfCosDictionary;
            if (pg != null)
            {
                // convert to page indno
                var pgIndno = document.Pages.IndexOf(pg);
                if (pgIndno != -1)
                {
                    page = document.Pages[pgIndno];
                }
            }
        }

        #endregion Internal constructors

        #region IPdfStructureElementContent Members

        /// <summary>
        /// Gets underlying cos object.
        /// </summary>
        public PdfCosObject CosContent => cosDictionary;

        #endregion IPdfStructureElementContent Members

        #region Public properties

        /// <summary>
        /// Gets or sets page where contained marked content is located.
        /// </summary>
        public PdfPage Page
        {
            get { return page; }
            set
            {
                page = value;
                // Setting null removes Pg, and setting a page stores its dictionary so the two
                // stay in step.
                cosDictionary[PdfNames.Pg] = (page != null) ? page.CosDictionary : null;
            }
        }

        /// <summary>
        /// Gets or sets stream where contained marked content is located.
        /// </summary>
        public PdfFormXObject Stream
        {
            get { return formXObject; }
            set
            {
                formXObject = value;
                cosDictionary[PdfNames.Stm] = (formXObject != null) ? formXObject.CosDictionary : null;
            }
        }

        /// <summary>
        /// Gets or sets identifier of the contained marked content in page or stream.
        /// </summary>
        public int Identifier
        {
            // An MCID that is missing reads as 0.
            get { return cosDictionary.GetInt(PdfNames.MCID, 0); }
            set { cosDictionary[PdfNames.MCID] = new PdfCosNumber(value); }
        }

        #endregion Public properties
    }
}
