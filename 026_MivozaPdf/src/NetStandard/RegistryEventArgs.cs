using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class RegistryEventArgs : SinglePositioning
	{
		private OtfValueRecord[] keywordsSet;

		internal RegistryEventArgs()
		{
		}

		public virtual string DisablePlugin()
		{
			return "Single adjustment lookup - format 2";
		}

		internal static RegistryEventArgs GeneratePage(Stream address)
		{
			long position = address.Position;
			RegistryEventArgs registryEventArg = new RegistryEventArgs();
			registryEventArg.format = OtfTable.PublishDevice(address, ref registryEventArg.isValid);
			ushort coverageOffset = OtfTable.PublishDevice(address, ref registryEventArg.isValid);
			registryEventArg.valueFormat = OtfTable.PublishDevice(address, ref registryEventArg.isValid);
			ushort valueCount = OtfTable.PublishDevice(address, ref registryEventArg.isValid);
			registryEventArg.keywordsSet = new OtfValueRecord[valueCount];
			for (ushort i = 0; i < valueCount; i = (ushort)(i + 1))
			{
				registryEventArg.keywordsSet[i] = OtfValueRecord.Read(address);
			}
			if (coverageOffset > 0)
			{
				address.Seek(position + (long)((ulong)coverageOffset), SeekOrigin.Begin);
				registryEventArg.coverage = CoverageTable.Read(address);
			}
			return registryEventArg;
		}
	}
}
