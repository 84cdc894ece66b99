using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// One axis segment map: a count followed by that many coordinate mappings.
    /// </summary>
    internal class AxisSegmentMap : OtfTable
    {
        /// <summary>
        /// Number of value mappings in the segment map.
        /// </summary>
        private ushort mappingCount;

        /// <summary>
        /// Array of value mappings.
        /// </summary>
        private OtfAxisValueMap[] mappings;

        internal AxisSegmentMap()
        {
        }

        /// <summary>
        /// Gets or sets number of value mappings in the segment map.
        /// </summary>
        internal ushort MappingCount
        {
            get
            {
                return mappingCount;
            }
            set
            {
                mappingCount = value;
            }
        }

        /// <summary>
        /// Gets or sets array of value mappings.
        /// </summary>
        internal OtfAxisValueMap[] Mappings
        {
            get
            {
                return mappings;
            }
            set
            {
                mappings = value;
            }
        }

        /// <summary>
        /// Reads the count, then each mapping in sequence from the current stream position.
        /// </summary>
        internal static AxisSegmentMap Read(System.IO.Stream stream, int startPosition)
        {
            AxisSegmentMap StreamType = new AxisSegmentMap();

            if (startPosition > 0)
            {
                StreamType.IsValid = stream.Position + startPosition <= stream.Length;
            }

            StreamType.mappingCount = OtfTable.ReadUInt16(stream, ref StreamType.isValid);
            StreamType.mappings = new OtfAxisValueMap[StreamType.mappingCount];
            for (int i = 0; i < StreamType.mappingCount; i++)
            {
                StreamType.mappings[i] = OtfAxisValueMap.Read(stream, 0);
            }

            return StreamType;
        }
    }
}
