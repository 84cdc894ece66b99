using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Represents Structure element attribute.
    /// </summary>
    public class PdfStructureElementAttribute
    {
        private PdfCosDictionary dictionary;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfStructureElementAttribute"/> class.
        /// </summary>
        public PdfStructureElementAttribute()
        {
            // A new attribute starts with an empty dictionary. Subclasses fill in the O key and
            // their own entries.
            dictionary = new PdfCosDictionaryContainer();
        }

        /// <summary>
        /// Wraps a dictionary that already exists in the document, so edits change that dictionary
        /// in place.
        /// </summary>
        internal PdfStructureElementAttribute(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;
        }

        /// <summary>
        /// Gets the attribute dictionary.
        /// </summary>
        /// <value>
        /// The attribute dictionary.
        /// </value>
        public PdfCosDictionary CosDictionary
        {
            get { return dictionary; }
        }
    }
}
