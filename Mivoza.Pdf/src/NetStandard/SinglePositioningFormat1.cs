/*
 * Reads a format 1 single-adjustment subtable: three header fields and one value record in
 * sequence, then the coverage table, found by seeking from the subtable start.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class SinglePositioningFormat1 : SinglePositioning
	{
		private OtfValueRecord valueRecord;

		internal SinglePositioningFormat1()
		{
		}

		public virtual string GetDescription()
		{
			return "Single adjustment lookup - format 1";
		}

		internal static SinglePositioningFormat1 Read(Stream stream)
		{
			long position = stream.Position;
			SinglePositioningFormat1 symbolManager = new SinglePositioningFormat1();
			symbolManager.format = OtfTable.ReadUInt16(stream, ref symbolManager.isValid);
			ushort coverageOffset = OtfTable.ReadUInt16(stream, ref symbolManager.isValid);
			symbolManager.valueFormat = OtfTable.ReadUInt16(stream, ref symbolManager.isValid);
			symbolManager.valueRecord = OtfValueRecord.Read(stream);
			if (coverageOffset > 0)
			{
				// The offset counts from the subtable start saved before reading, so a start of
				// 1000 with offset 8 reads the coverage table at 1008. An offset of 0 leaves
				// coverage null.
				stream.Seek(position + (long)((ulong)coverageOffset), SeekOrigin.Begin);
				symbolManager.coverage = CoverageTable.Read(stream);
			}
			return symbolManager;
		}
	}
}
