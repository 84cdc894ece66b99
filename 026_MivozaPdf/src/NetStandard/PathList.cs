using System.Text;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// MacRomanEncoding: the Mac OS Roman code page.
	/// </summary>
	internal class PathList : PartitionSerializer
	{
		private static readonly PathList macRoman = new PathList();

		internal PathList()
		{
			byte[] codes = new byte[256];
			for (int i = 0; i < 256; i++)
			{
				versionCount[i] = (byte)i;
				codes[i] = (byte)i;
			}
			uriList = CodePagesEncodingProvider.Instance.GetEncoding(10000).GetString(codes);
		}

		/// <summary>
		/// The shared instance.
		/// </summary>
		internal static PathList RebuildPath
		{
			get { return macRoman; }
		}
	}
}
