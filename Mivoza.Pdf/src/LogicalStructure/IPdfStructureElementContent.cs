using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Content of a structure element: a child element, a marked-content reference or an object
    /// reference, each standing for one COS object in the element's /K entry.
    /// </summary>
    public interface IPdfStructureElementContent
    {
        /// <summary>
        /// Gets the COS object written for this content.
        /// </summary>
        PdfCosObject CosContent { get; }
    }
}
