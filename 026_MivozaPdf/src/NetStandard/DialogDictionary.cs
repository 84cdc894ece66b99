namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// One entry of a TIFF image file directory: tag, field type, value count, and the value (or
    /// the offset of the values); for a rational the ratio is read as well.
    /// </summary>
    internal class DialogDictionary
    {
        internal DialogDictionary()
        {
        }

        /// <summary>
        /// The tag.
        /// </summary>
        internal StubInvoker CloneBuilder { get; set; }

        /// <summary>
        /// The field type.
        /// </summary>
        internal TemplateInfo BatchBuildClient { get; set; }

        /// <summary>
        /// The value when it fits in the entry, else the offset of the values.
        /// </summary>
        internal uint OpenEditor { get; set; }

        /// <summary>
        /// The number of values.
        /// </summary>
        internal int ExitActivity { get; set; }

        /// <summary>
        /// The value of a rational (numerator divided by denominator).
        /// </summary>
        internal double CloseAspect { get; set; }
    }
}
