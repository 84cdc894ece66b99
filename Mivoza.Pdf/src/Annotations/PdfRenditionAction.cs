using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// A rendition action: plays a media rendition in a screen annotation.
    /// </summary>
    public class PdfRenditionAction : PdfAction
    {
        private MediaRendition rendition;
        private PdfAnnotation annotation;

        /// <summary>
        /// Creates an action that plays its rendition (operation 0).
        /// </summary>
        public PdfRenditionAction()
        {
            CosAction[PdfNames.Type] = PdfNames.Action;
            CosAction[PdfNames.S] = new PdfCosName("/Rendition");
            CosAction[PdfNames.OP] = new PdfCosNumber(0);
        }

        internal PdfRenditionAction(PdfCosDictionary cosAction)
            : base(cosAction)
        {
            PdfCosDictionary renditionDictionary = cosAction[PdfNames.R] as PdfCosDictionary;
            if (renditionDictionary != null)
            {
                rendition = new MediaRendition(renditionDictionary);
            }
        }

        /// <summary>
        /// The media rendition played (/R).
        /// </summary>
        internal MediaRendition Rendition
        {
            get { return rendition; }
            set
            {
                rendition = value;
                CosAction[PdfNames.R] = value != null ? value.CosDictionary : null;
            }
        }

        /// <summary>
        /// The screen annotation the rendition plays in (/AN).
        /// </summary>
        internal PdfAnnotation Annotation
        {
            get { return annotation; }
            set
            {
                annotation = value;
                CosAction[PdfNames.AN] = value != null ? value.AnnotationDictionary : null;
            }
        }
    }
}
