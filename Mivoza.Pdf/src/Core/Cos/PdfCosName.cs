using System;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Represents a PDF name object. The value keeps its leading slash, for example "/Type".
    /// </summary>
    public class PdfCosName : PdfCosObject
    {
        #region Members

        private string value;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PdfCosName class with the specified value.
        /// </summary>
        /// <param name="value">The name, including the leading slash.</param>
        public PdfCosName(string value)
        {
            ObjectType = PdfCosObjectType.Name;
            this.value = value;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name, including the leading slash.
        /// </summary>
        public string Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
                MarkModified();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Names used as dictionary keys can be given as strings.
        /// </summary>
        public static implicit operator PdfCosName(string value)
        {
            return value == null ? null : PdfNames.GetMatchingName(value);
        }

        public override bool Equals(object obj)
        {
            PdfCosName name = obj as PdfCosName;
            return name != null && string.Equals(name.value, value, StringComparison.Ordinal);
        }

        public override int GetHashCode()
        {
            return value == null ? 0 : value.GetHashCode();
        }

        public override string ToString()
        {
            return value;
        }

        /// <summary>
        /// Writes the name as it is stored: names are kept in their escaped (#xx) form.
        /// </summary>
        internal override void Save(SaveContext saveContext, long objectNumber)
        {
            PdfTokenWriter.WriteText(saveContext.Output, value);
        }

        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            return Equals(objectToMatch);
        }

        #endregion
    }
}
