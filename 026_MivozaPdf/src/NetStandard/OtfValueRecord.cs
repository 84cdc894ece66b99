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

		internal static OtfValueRecord Read(Stream address)
		{
			OtfValueRecord conditionLayout = new OtfValueRecord();
			conditionLayout.xPlacement = OtfTable.ConnectAddin(address, ref conditionLayout.isValid);
			conditionLayout.yPlacement = OtfTable.ConnectAddin(address, ref conditionLayout.isValid);
			conditionLayout.xAdvance = OtfTable.ConnectAddin(address, ref conditionLayout.isValid);
			conditionLayout.yAdvance = OtfTable.ConnectAddin(address, ref conditionLayout.isValid);
			OtfTable.PublishDevice(address, ref conditionLayout.isValid);
			ushort yPlacementDevice = OtfTable.PublishDevice(address, ref conditionLayout.isValid);
			ushort xAdvanceDevice = OtfTable.PublishDevice(address, ref conditionLayout.isValid);
			ushort yAdvanceDevice = OtfTable.PublishDevice(address, ref conditionLayout.isValid);
			return conditionLayout;
		}
	}
}
