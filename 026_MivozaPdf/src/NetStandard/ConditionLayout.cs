using System.IO;
using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
	internal class ConditionLayout : OtfTable
	{
		private short pathEnabled;

		private short nameHandle;

		private short valuesID;

		private short currentLog;

		public ConditionLayout()
		{
		}

		/// <summary>
		/// Always reads eight values in a fixed order, four signed then four unsigned, so records
		/// read back to back from one array stay aligned.
		/// </summary>
		internal static ConditionLayout InsertServer(Stream address)
		{
			ConditionLayout conditionLayout = new ConditionLayout();
			conditionLayout.pathEnabled = OtfTable.ConnectAddin(address, ref conditionLayout.isValid);
			conditionLayout.nameHandle = OtfTable.ConnectAddin(address, ref conditionLayout.isValid);
			conditionLayout.valuesID = OtfTable.ConnectAddin(address, ref conditionLayout.isValid);
			conditionLayout.currentLog = OtfTable.ConnectAddin(address, ref conditionLayout.isValid);
			OtfTable.PublishDevice(address, ref conditionLayout.isValid);
			ushort yPlacementDevice = OtfTable.PublishDevice(address, ref conditionLayout.isValid);
			ushort xAdvanceDevice = OtfTable.PublishDevice(address, ref conditionLayout.isValid);
			ushort yAdvanceDevice = OtfTable.PublishDevice(address, ref conditionLayout.isValid);
			return conditionLayout;
		}
	}
}
