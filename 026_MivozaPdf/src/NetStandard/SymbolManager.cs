using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class SymbolManager : IconLoader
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
			symbolManager.pathToken = OtfTable.PublishDevice(address, ref symbolManager.isValid);
			ushort coverageOffset = OtfTable.PublishDevice(address, ref symbolManager.isValid);
			symbolManager.handlerEnabled = OtfTable.PublishDevice(address, ref symbolManager.isValid);
			symbolManager.parentData = OtfValueRecord.Read(address);
			if (coverageOffset > 0)
			{
				address.Seek(position + (long)((ulong)coverageOffset), SeekOrigin.Begin);
				symbolManager.childWindow = ImageSet.InsertServer(address);
			}
			return symbolManager;
		}
	}
}
