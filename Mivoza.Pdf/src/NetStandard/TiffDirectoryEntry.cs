namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// One entry of a TIFF image file directory: tag, field type, value count, and the value (or
    /// the offset of the values); for a rational the ratio is read as well.
    /// </summary>
    internal class TiffDirectoryEntry
    {
        internal TiffDirectoryEntry()
        {
        }

        /// <summary>
        /// The tag.
        /// </summary>
        internal TiffTag Tag { get; set; }

        /// <summary>
        /// The field type.
        /// </summary>
        internal TiffFieldType FieldType { get; set; }

        /// <summary>
        /// The value when it fits in the entry, else the offset of the values.
        /// </summary>
        internal uint ValueOrOffset { get; set; }

        /// <summary>
        /// The number of values.
        /// </summary>
        internal int Count { get; set; }

        /// <summary>
        /// The value of a rational (numerator divided by denominator).
        /// </summary>
        internal double RationalValue { get; set; }
    }
}
