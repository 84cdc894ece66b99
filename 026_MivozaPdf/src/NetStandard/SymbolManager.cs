using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class SymbolManager : SinglePositioning
	{
		private OtfValueRecord parentData;

		internal SymbolManager()
		{
		}

		public virtual string DisablePlugin()
		{
			return "Single adjustment lookup - format 1";
		}

		internal static SymbolManager InsertStream(Stream address)
		{
			long position = address.Position;
			SymbolManager symbolManager = new SymbolManager();
			symbolManager.format = OtfTable.PublishDevice(address, ref symbolManager.isValid);
			ushort coverageOffset = OtfTable.PublishDevice(address, ref symbolManager.isValid);
			symbolManager.valueFormat = OtfTable.PublishDevice(address, ref symbolManager.isValid);
			symbolManager.parentData = OtfValueRecord.Read(address);
			if (coverageOffset > 0)
			{
				address.Seek(position + (long)((ulong)coverageOffset), SeekOrigin.Begin);
				symbolManager.coverage = CoverageTable.Read(address);
			}
			return symbolManager;
		}
	}
}
