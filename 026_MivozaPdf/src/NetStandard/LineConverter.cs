using System.Runtime.CompilerServices;

namespace Mivoza.Pdf.NetStandard
{
	internal static class LineConverter
	{
		/// <summary>
		/// address and previousAddress are both 15. A switch over these constants cannot use both
		/// as separate cases.
		/// </summary>
		internal const int address = 15,
							previousAddress = 15,
							outputMap = 0,
							containerSet = 1,
							variableEnabled = 2,
							parentContainer = -2,
							idHandle = -3,
							parentWindow = -5,
							parentUrl = 16384,
							uriList = 1024;

	}
}
