namespace Mivoza.Pdf
{
    /// <summary>
    /// Tab order of the annotations on a page (/Tabs); the first letter of each name is the PDF value.
    /// </summary>
    public enum PdfPageTabOrder
    {
        Row,
        Column,
        Structure,
        Annotations,
        Widgets
    }
}
