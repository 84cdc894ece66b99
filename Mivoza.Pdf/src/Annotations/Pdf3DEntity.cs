using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
    /// <summary>
    /// 3D entity.
    /// </summary>
    public abstract class Pdf3DEntity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Pdf3DEntity"/> class.
        /// </summary>
        public Pdf3DEntity()
        {
            // Base for 3D objects whose settings are stored in a single dictionary. A new instance
            // gets a fresh, empty one.
            this.CosDictionary = new PdfCosDictionaryContainer();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pdf3DEntity"/> class.
        /// </summary>
        /// <param name="dictionary">The address.</param>
        internal Pdf3DEntity(PdfCosDictionary dictionary)
        {
            this.CosDictionary = dictionary;
        }

        /// <summary>
        /// Gets or sets the <see cref="Pdf3DEntity"/> resource.
        /// </summary>
        internal PdfCosDictionary CosDictionary { get; set; }
    }
}
