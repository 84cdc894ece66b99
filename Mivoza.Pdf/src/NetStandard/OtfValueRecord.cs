/*
 * Reads a fixed 16-byte value record. The four signed values kept are x and y placement followed
 * by x and y advance. The value format is not consulted, so all eight fields are always consumed.
 */
using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class OtfValueRecord : OtfTable
	{
		private short xPlacement;

		private short yPlacement;

		private short xAdvance;

		private short yAdvance;

		public OtfValueRecord()
		{
		}

		internal static OtfValueRecord Read(Stream stream)
		{
			OtfValueRecord conditionLayout = new OtfValueRecord();
			conditionLayout.xPlacement = OtfTable.ReadInt16(stream, ref conditionLayout.isValid);
			conditionLayout.yPlacement = OtfTable.ReadInt16(stream, ref conditionLayout.isValid);
			conditionLayout.xAdvance = OtfTable.ReadInt16(stream, ref conditionLayout.isValid);
			conditionLayout.yAdvance = OtfTable.ReadInt16(stream, ref conditionLayout.isValid);
			// The next four 16-bit fields are read and discarded so the stream ends after the
			// record.
			OtfTable.ReadUInt16(stream, ref conditionLayout.isValid);
			OtfTable.ReadUInt16(stream, ref conditionLayout.isValid);
			OtfTable.ReadUInt16(stream, ref conditionLayout.isValid);
			OtfTable.ReadUInt16(stream, ref conditionLayout.isValid);
			return conditionLayout;
		}
	}
}
