namespace Mivoza.Pdf.Rendering
{
    /// <summary>
    /// Represents PDF errors that found during rendering process.
    /// </summary>
    public enum PdfRenderingErrorType
    {
        /// <summary>
        /// Generic error.
        /// </summary>
        GenericError = 0,

        /// <summary>
        /// Missing object.
        /// </summary>
        MissingObject = 1,

        /// <summary>
        /// Invalid object type.
        /// </summary>
        InvalidObjectType = 2,

        /// <summary>
        /// Invalid page content token.
        /// </summary>
        InvalidPageContentToken = 101,

        /// <summary>
        /// Invalid page content operator.
        /// </summary>
        InvalidPageContentOperator = 102,

        /// <summary>
        /// More restores as number of saved graphics states in the stack.
        /// </summary>
        TooManyGraphicsStateRestores = 103,

        /// <summary>
        /// Missing image data.
        /// </summary>
        MissingImageData = 201,

        /// <summary>
        /// Insufficient image data.
        /// </summary>
        InsufficientImageData = 202,
    }
}
