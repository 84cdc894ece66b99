using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// One mapping pair from a source axis coordinate to a target axis coordinate.
    /// </summary>
    internal class OtfAxisValueMap : OtfTable
    {
        /// <summary>
        /// Source coordinate of the mapping.
        /// </summary>
        private double fromCoordinate;
        /// <summary>
        /// Target coordinate of the mapping.
        /// </summary>
        private double toCoordinate;

        internal OtfAxisValueMap()
        {
        }

        /// <summary>
        /// Gets or sets source coordinate of the mapping.
        /// </summary>
        internal double FromCoordinate
        {
            get
            {
                return fromCoordinate;
            }
            set
            {
                fromCoordinate = value;
            }
        }

        /// <summary>
        /// Gets or sets target coordinate of the mapping.
        /// </summary>
        internal double ToCoordinate
        {
            get
            {
                return toCoordinate;
            }
            set
            {
                toCoordinate = value;
            }
        }

        /// <summary>
        /// Reads the source coordinate and then the target coordinate; the order follows the table
        /// layout.
        /// </summary>
        internal static OtfAxisValueMap Read(System.IO.Stream stream, int startPosition)
        {
            OtfAxisValueMap ControlInvoker = new OtfAxisValueMap();

            if (startPosition > 0)
            {
                ControlInvoker.IsValid = stream.Position + startPosition <= stream.Length;
            }

            ControlInvoker.fromCoordinate = OtfTable.ReadF2Dot14(stream, ref ControlInvoker.isValid);
            ControlInvoker.toCoordinate = OtfTable.ReadF2Dot14(stream, ref ControlInvoker.isValid);

            return ControlInvoker;
        }
    }
}
