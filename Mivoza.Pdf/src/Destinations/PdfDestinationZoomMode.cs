namespace Mivoza.Pdf.Destinations
{
    /// <summary>
    /// How a destination shows its page; the names are the PDF destination modes.
    /// </summary>
    public enum PdfDestinationZoomMode
    {
        /// <summary>
        /// Left, top and zoom given; 0 keeps the current value.
        /// </summary>
        XYZ = 0,
        /// <summary>
        /// The whole page fits the window.
        /// </summary>
        Fit = 1,
        /// <summary>
        /// The page width fits the window, at the given top.
        /// </summary>
        FitH = 2,
        /// <summary>
        /// The page height fits the window, at the given left.
        /// </summary>
        FitV = 3,
        /// <summary>
        /// The given rectangle fits the window.
        /// </summary>
        FitR = 4,
        /// <summary>
        /// The page's bounding box fits the window.
        /// </summary>
        FitB = 5,
        /// <summary>
        /// The bounding box width fits the window, at the given top.
        /// </summary>
        FitBH = 6,
        /// <summary>
        /// The bounding box height fits the window, at the given left.
        /// </summary>
        FitBV = 7
    }
}
