namespace Mivoza.Pdf.Destinations
{
    /// <summary>
    /// The kind of a destination.
    /// </summary>
    public enum PdfDestinationType
    {
        /// <summary>
        /// A page given by its page object, with a view.
        /// </summary>
        PageDirectDestination = 0,
        /// <summary>
        /// A page given by its number, with a view.
        /// </summary>
        PageNumberDestination = 1,
        /// <summary>
        /// A destination given by name, looked up in the document's named destinations.
        /// </summary>
        NamedDestination = 2
    }
}
