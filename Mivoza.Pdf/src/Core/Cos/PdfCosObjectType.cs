namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// The kinds of PDF objects.
    /// </summary>
    public enum PdfCosObjectType
    {
        Null,
        Boolean,
        Number,
        String,
        Name,
        Array,
        Dictionary,
        /// <summary>
        /// A dictionary or stream written as an indirect object.
        /// </summary>
        Cos,
        /// <summary>
        /// Any other object written as an indirect object.
        /// </summary>
        CosContainer,
        IndirectReference
    }
}
