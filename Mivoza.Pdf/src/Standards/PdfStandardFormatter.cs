namespace Mivoza.Pdf.Standards
{
    /// <summary>
    /// Base class for the formatters that check a document against a standard (PDF/A, ...) and
    /// mark it as conforming.
    /// </summary>
    public abstract class PdfStandardFormatter
    {
        /// <summary>
        /// Checks the document and throws when it does not conform.
        /// </summary>
        internal abstract void Validate(PdfFixedDocument document, bool checkTrueTypeFonts);

        /// <summary>
        /// Writes the standard's identification into the document (its XMP metadata).
        /// </summary>
        internal abstract void WriteIdentification(PdfFixedDocument document);
    }
}
