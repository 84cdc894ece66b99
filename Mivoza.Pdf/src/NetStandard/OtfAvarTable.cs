using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// The OpenType 'avar' table: a version header followed by one segment map per axis.
    /// </summary>
    internal class OtfAvarTable : OtfTable
    {
        /// <summary>
        /// Major version number of the axis variations table.
        /// </summary>
        private ushort majorVersion;
        /// <summary>
        /// Minor version number of the axis variations table.
        /// </summary>
        private ushort minorVersion;
        /// <summary>
        /// Reserved value.
        /// </summary>
        private ushort reserved;
        /// <summary>
        /// Number of segment maps.
        /// </summary>
        private ushort segmentMapCount;
        /// <summary>
        /// Array of segment maps.
        /// </summary>
        private AxisSegmentMap[] segmentMaps;

        internal OtfAvarTable()
        {
            tag = 0x61766172; // 'avar'
        }

        /// <summary>
        /// Gets or sets major version number of the axis variations table.
        /// </summary>
        internal ushort MajorVersion
        {
            get
            {
                return majorVersion;
            }
            set
            {
                majorVersion = value;
            }
        }

        /// <summary>
        /// Gets or sets minor version number of the axis variations table.
        /// </summary>
        internal ushort MinorVersion
        {
            get
            {
                return minorVersion;
            }
            set
            {
                minorVersion = value;
            }
        }

        /// <summary>
        /// Gets or sets the reserved value.
        /// </summary>
        internal ushort Reserved
        {
            get
            {
                return reserved;
            }
            set
            {
                reserved = value;
            }
        }

        /// <summary>
        /// Gets or sets number of segment maps.
        /// </summary>
        internal ushort SegmentMapCount
        {
            get
            {
                return segmentMapCount;
            }
            set
            {
                segmentMapCount = value;
            }
        }

        /// <summary>
        /// Gets or sets array of segment maps.
        /// </summary>
        internal AxisSegmentMap[] SegmentMaps
        {
            get
            {
                return segmentMaps;
            }
            set
            {
                segmentMaps = value;
            }
        }

        /// <summary>
        /// Reads the header fields in file order, then segmentMapCount segment maps. Reads continue
        /// on the validity flag already set, so a short stream marks the table invalid rather than
        /// throwing here. A count of 0 yields an empty array.
        /// </summary>
        internal static OtfAvarTable Read(System.IO.Stream stream, uint startPosition)
        {
            OtfAvarTable BitmapEventArgs = new OtfAvarTable();

            // startPosition only checks that enough bytes remain; the stream is not repositioned.
            if (startPosition > 0)
            {
                BitmapEventArgs.IsValid = stream.Position + startPosition <= stream.Length;
            }

            BitmapEventArgs.majorVersion = OtfTable.ReadUInt16(stream, ref BitmapEventArgs.isValid);
            BitmapEventArgs.minorVersion = OtfTable.ReadUInt16(stream, ref BitmapEventArgs.isValid);
            BitmapEventArgs.reserved = OtfTable.ReadUInt16(stream, ref BitmapEventArgs.isValid);
            BitmapEventArgs.segmentMapCount = OtfTable.ReadUInt16(stream, ref BitmapEventArgs.isValid);

            BitmapEventArgs.segmentMaps = new AxisSegmentMap[BitmapEventArgs.segmentMapCount];
            for (int i = 0; i < BitmapEventArgs.segmentMapCount; i++)
            {
                BitmapEventArgs.segmentMaps[i] = AxisSegmentMap.Read(stream, 0);
            }

            return BitmapEventArgs;
        }
    }
}
