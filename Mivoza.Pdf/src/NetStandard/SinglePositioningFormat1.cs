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

		internal static SinglePositioningFormat1 Read(Stream address)
		{
			long position = address.Position;
			SinglePositioningFormat1 symbolManager = new SinglePositioningFormat1();
			symbolManager.format = OtfTable.ReadUInt16(address, ref symbolManager.isValid);
			ushort coverageOffset = OtfTable.ReadUInt16(address, ref symbolManager.isValid);
			symbolManager.valueFormat = OtfTable.ReadUInt16(address, ref symbolManager.isValid);
			symbolManager.valueRecord = OtfValueRecord.Read(address);
			if (coverageOffset > 0)
			{
				address.Seek(position + (long)((ulong)coverageOffset), SeekOrigin.Begin);
				symbolManager.coverage = CoverageTable.Read(address);
			}
			return symbolManager;
		}
	}
}
