/*
 * Parses the per-glyph-value form of an OpenType single-adjustment positioning subtable. Header
 * fields and a count-prefixed array of value records are read in order, then the coverage table is
 * read by seeking from the subtable start. Read failures are gathered in isValid instead of being
 * thrown.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class SinglePositioningFormat2 : SinglePositioning
	{
		private OtfValueRecord[] valueRecords;

		internal SinglePositioningFormat2()
		{
		}

		public virtual string GetDescription()
		{
			return "Single adjustment lookup - format 2";
		}

		internal static SinglePositioningFormat2 Read(Stream stream)
		{
			long position = stream.Position;
			SinglePositioningFormat2 registryEventArg = new SinglePositioningFormat2();
			registryEventArg.format = OtfTable.ReadUInt16(stream, ref registryEventArg.isValid);
			ushort coverageOffset = OtfTable.ReadUInt16(stream, ref registryEventArg.isValid);
			registryEventArg.valueFormat = OtfTable.ReadUInt16(stream, ref registryEventArg.isValid);
			ushort valueCount = OtfTable.ReadUInt16(stream, ref registryEventArg.isValid);
			registryEventArg.valueRecords = new OtfValueRecord[valueCount];
			for (ushort i = 0; i < valueCount; i = (ushort)(i + 1))
			{
				registryEventArg.valueRecords[i] = OtfValueRecord.Read(stream);
			}
			if (coverageOffset > 0)
			{
				// The offset counts from the subtable start saved before any read. A zero offset
				// leaves coverage unset.
				stream.Seek(position + (long)((ulong)coverageOffset), SeekOrigin.Begin);
				registryEventArg.coverage = CoverageTable.Read(stream);
			}
			return registryEventArg;
		}
	}
}
