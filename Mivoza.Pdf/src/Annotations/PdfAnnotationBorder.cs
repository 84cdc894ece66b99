using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// The border of an annotation: its /BS dictionary (width, style, dash pattern). The colour of
    /// the border is the annotation's colour (/C). A change rebuilds the annotation's appearance.
    /// </summary>
    public class PdfAnnotationBorder
    {
        private readonly PdfCosDictionary borderDictionary;
        private PdfAnnotation annotation;

        /// <summary>
        /// Creates a solid border, 1 point wide.
        /// </summary>
        public PdfAnnotationBorder()
        {
            borderDictionary = new PdfCosDictionary();
            borderDictionary[PdfNames.Type] = new PdfCosName("/Border");
            borderDictionary[PdfNames.W] = new PdfCosNumber(1);
            borderDictionary[PdfNames.S] = new PdfCosName("/S");
        }

        internal PdfAnnotationBorder(PdfCosDictionary borderDictionary)
        {
            this.borderDictionary = borderDictionary;
        }

        /// <summary>
        /// The /BS dictionary.
        /// </summary>
        internal PdfCosDictionary CosDictionary
        {
            get { return borderDictionary; }
        }

        /// <summary>
        /// The annotation the border belongs to.
        /// </summary>
        internal PdfAnnotation Annotation
        {
            get { return annotation; }
            set { annotation = value; }
        }

        /// <summary>
        /// Gets or sets the border width in points; 0 draws no border.
        /// </summary>
        public double Width
        {
            get { return borderDictionary.GetNumber("/W", 1.0); }
            set
            {
                borderDictionary[PdfNames.W] = new PdfCosNumber(value);
                Changed();
            }
        }

        /// <summary>
        /// Gets or sets the border style.
        /// </summary>
        public PdfAnnotationBorderStyle Style
        {
            get
            {
                switch (borderDictionary.GetKeyValueAsString(PdfNames.S, "/S"))
                {
                    case "/D": return PdfAnnotationBorderStyle.Dashed;
                    case "/B": return PdfAnnotationBorderStyle.Beveled;
                    case "/I": return PdfAnnotationBorderStyle.Inset;
                    case "/U": return PdfAnnotationBorderStyle.Underline;
                    default: return PdfAnnotationBorderStyle.Solid;
                }
            }
            set
            {
                string name;
                switch (value)
                {
                    case PdfAnnotationBorderStyle.Dashed: name = "/D"; break;
                    case PdfAnnotationBorderStyle.Beveled: name = "/B"; break;
                    case PdfAnnotationBorderStyle.Inset: name = "/I"; break;
                    case PdfAnnotationBorderStyle.Underline: name = "/U"; break;
                    default: name = "/S"; break;
                }
                borderDictionary[PdfNames.S] = new PdfCosName(name);
                Changed();
            }
        }

        /// <summary>
        /// Gets or sets the dash pattern of a dashed border, or null.
        /// </summary>
        public double[] DashPattern
        {
            get
            {
                PdfCosArray dashes = borderDictionary[PdfNames.D] as PdfCosArray;
                return dashes != null ? dashes.GetDoubleArray() : null;
            }
            set
            {
                borderDictionary[PdfNames.D] = value != null ? new PdfCosArray(value) : null;
                Changed();
            }
        }

        /// <summary>
        /// Gets or sets the border colour (the annotation's colour); null draws no border.
        /// </summary>
        public PdfColor Color
        {
            get { return annotation != null ? annotation.GetBorderColor() : null; }
            set
            {
                if (annotation != null)
                {
                    annotation.SetBorderColor(value);
                }
            }
        }

        private void Changed()
        {
            if (annotation != null)
            {
                annotation.BuildAppearance();
            }
        }
    }
}
