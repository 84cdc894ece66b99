namespace Mivoza.Pdf.Core.Xml
{
    /// <summary>
    /// The kind of an <see cref="XmlNode"/>: an element, or the text between elements.
    /// </summary>
    internal enum XmlNodeType
    {
        Element,
        Text
    }
}
