namespace Mivoza.Pdf
{
    /// <summary>
    /// How a viewer shows the document when it is opened (/PageMode); each member is the PDF name.
    /// </summary>
    public enum PdfDisplayMode
    {
        UseNone,
        UseOutlines,
        UseThumbs,
        FullScreen,
        UseOC,
        UseAttachments
    }
}
