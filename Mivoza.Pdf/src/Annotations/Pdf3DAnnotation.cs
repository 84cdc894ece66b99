using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// 3D annotation.
    /// </summary>
    public class Pdf3DAnnotation : PdfAnnotation
    {
        /// <summary>
        /// The 3D stream.
        /// </summary>
        private Pdf3DStream stream;

        /// <summary>
        /// The 3D annotation activation configuration.
        /// </summary>
        private Pdf3DActivation activation;

        /// <summary>
        /// Initializes a new instance of the <see cref="Pdf3DAnnotation"/> class.
        /// </summary>
        public Pdf3DAnnotation()
        {
            // Marks the dictionary as a 3D annotation. Stream and activation start unset.
            this.AnnotationDictionary[PdfNames.Subtype] = PdfNames._3D;
            this.annotationType = PdfAnnotationType._3D;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pdf3DAnnotation"/> class.
        /// </summary>
        /// <param name="dictionary">The address.</param>
        internal Pdf3DAnnotation(PdfCosDictionary dictionary) : base(dictionary)
        {
            // Wraps /3DD only when it is a dictionary. Any other kind of value leaves Stream null.
            PdfCosDictionary stream = this.AnnotationDictionary[PdfNames._3DD] as PdfCosDictionary;
            if (stream != null)
            {
                this.stream = new Pdf3DStream(stream);
            }

            // Wraps /3DA only when it is a dictionary. Otherwise Activation stays null.
            PdfCosDictionary activation = this.AnnotationDictionary[PdfNames._3DA] as PdfCosDictionary;
            if (activation != null)
            {
                this.activation = new Pdf3DActivation(activation);
            }

            this.annotationType = PdfAnnotationType._3D;
        }

        /// <summary>
        /// Gets or sets the 3D stream.
        /// </summary>
        public Pdf3DStream Stream
        {
            get => stream;

            // Keeps the wrapper and the /3DD entry in step. Assigning null clears the entry.
            set
            {
                stream = value;
                if (stream != null)
                {
                    this.AnnotationDictionary[PdfNames._3DD] = stream.CosDictionary;
                }
                else
                {
                    this.AnnotationDictionary[PdfNames._3DD] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the 3D annotation activation configuration.
        /// </summary>
        public Pdf3DActivation Activation
        {
            get => activation;

            // Stores the activation's own dictionary, so later changes to the activation appear in
            // this annotation.
            set
            {
                activation = value;
                if (activation != null)
                {
                    this.AnnotationDictionary[PdfNames._3DA] = activation.CosDictionary;
                }
                else
                {
                    this.AnnotationDictionary[PdfNames._3DA] = null;
                }
            }
        }
    }
}
