/*
 * Loads predefined CMaps by name from files under a fixed system folder, with one subfolder per
 * character collection. Each wrapper pairs a CMap name with its collection folder and calls Load.
 * Load reads the whole file, parses it as a CMap stream and stamps the requested name on the
 * result. Nothing is cached here, so each call reads and parses the file again.
 */
using System.IO;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// The predefined CMaps that are not built in: read from the Adobe CMap files that Debian's
	/// poppler-data installs; a CMap whose file is not installed is not supported.
	/// </summary>
	internal partial class CMap
	{
		private const string CMapFolder = "/usr/share/poppler/cMap";

		private static CMap Load(string collection, string name)
		{
			string path = Path.Combine(CMapFolder, collection, name);
			// A missing file raises NotSupportedException naming the CMap, rather than returning
			// null.
			if (!File.Exists(path))
			{
				throw new System.NotSupportedException("The CMap " + name + " is not installed (poppler-data).");
			}
			PdfCosStream stream = new PdfCosStream();
			// The file bytes become the stream content as they are, with no filter set.
			stream.Stream = File.ReadAllBytes(path);
			CMap map = Parse(stream);
			// Name is set from the requested name after parsing, so it always matches the lookup
			// key.
			map.Name = name;
			return map;
		}

		private static CMap LoadAdobeCns1Ucs2() { return Load("Adobe-CNS1", "Adobe-CNS1-UCS2"); }

		private static CMap LoadAdobeGb1Ucs2() { return Load("Adobe-GB1", "Adobe-GB1-UCS2"); }

		private static CMap LoadAdobeJapan1Ucs2() { return Load("Adobe-Japan1", "Adobe-Japan1-UCS2"); }

		private static CMap LoadAdobeKorea1Ucs2() { return Load("Adobe-Korea1", "Adobe-Korea1-UCS2"); }

		private static CMap Load83pvRksjH() { return Load("Adobe-Japan1", "83pv-RKSJ-H"); }

		private static CMap Load90msRksjH() { return Load("Adobe-Japan1", "90ms-RKSJ-H"); }

		private static CMap Load90mspRksjH() { return Load("Adobe-Japan1", "90msp-RKSJ-H"); }

		private static CMap LoadUniCnsUcs2H() { return Load("Adobe-CNS1", "UniCNS-UCS2-H"); }

		private static CMap LoadUniCnsUtf16H() { return Load("Adobe-CNS1", "UniCNS-UTF16-H"); }

		private static CMap LoadUniGbUcs2H() { return Load("Adobe-GB1", "UniGB-UCS2-H"); }

		private static CMap LoadUniGbUtf16H() { return Load("Adobe-GB1", "UniGB-UTF16-H"); }

		private static CMap LoadGbkEucH() { return Load("Adobe-GB1", "GBK-EUC-H"); }

		private static CMap LoadGbk2kH() { return Load("Adobe-GB1", "GBK2K-H"); }

		private static CMap LoadUniJisUcs2H() { return Load("Adobe-Japan1", "UniJIS-UCS2-H"); }

		private static CMap LoadKscPcEucH() { return Load("Adobe-Korea1", "KSCpc-EUC-H"); }

		private static CMap LoadKscMsUhcH() { return Load("Adobe-Korea1", "KSCms-UHC-H"); }

		private static CMap LoadKscEucH() { return Load("Adobe-Korea1", "KSC-EUC-H"); }

		private static CMap LoadUniKsUcs2H() { return Load("Adobe-Korea1", "UniKS-UCS2-H"); }

		private static CMap LoadUniKsUtf16H() { return Load("Adobe-Korea1", "UniKS-UTF16-H"); }
	}
}
