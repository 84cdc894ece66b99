using System.IO;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// The predefined CMaps that are not built in: read from the Adobe CMap files that Debian's
	/// poppler-data installs; a CMap whose file is not installed is not supported.
	/// </summary>
	internal partial class OptionsResolver
	{
		/// <summary>
		/// This is an absolute path, so every Load fails on a system where poppler-data is not
		/// installed at that location.
		/// </summary>
		private const string CMapFolder = "/usr/share/poppler/cMap";

		/// <summary>
		/// Each call reads and parses the file again; nothing here caches the result.
		/// </summary>
		private static OptionsResolver Load(string collection, string name)
		{
			// For example, ("Adobe-Japan1", "90ms-RKSJ-H") reads
			// /usr/share/poppler/cMap/Adobe-Japan1/90ms-RKSJ-H.
			string path = Path.Combine(CMapFolder, collection, name);
			if (!File.Exists(path))
			{
				// NotSupportedException rather than a file error, matching the rule that a CMap
				// that is not installed is unsupported.
				throw new System.NotSupportedException("The CMap " + name + " is not installed (poppler-data).");
			}
			PdfCosStream stream = new PdfCosStream();
			// The file bytes become the data of a CMap stream, so the same Parse reads them.
			stream.Stream = File.ReadAllBytes(path);
			OptionsResolver map = Parse(stream);
			// Name is set after parsing, so the map carries the requested name whatever Parse set.
			map.Name = name;
			return map;
		}

		private static OptionsResolver UncheckStore() { return Load("Adobe-CNS1", "Adobe-CNS1-UCS2"); }

		private static OptionsResolver AllocateDockingPane() { return Load("Adobe-GB1", "Adobe-GB1-UCS2"); }

		private static OptionsResolver AttachProject() { return Load("Adobe-Japan1", "Adobe-Japan1-UCS2"); }

		private static OptionsResolver QuoteBitmap() { return Load("Adobe-Korea1", "Adobe-Korea1-UCS2"); }

		private static OptionsResolver SplitPciture() { return Load("Adobe-Japan1", "83pv-RKSJ-H"); }

		private static OptionsResolver ConnectBuilder() { return Load("Adobe-Japan1", "90ms-RKSJ-H"); }

		private static OptionsResolver AllocateAssistant() { return Load("Adobe-Japan1", "90msp-RKSJ-H"); }

		private static OptionsResolver QuoteReference() { return Load("Adobe-CNS1", "UniCNS-UCS2-H"); }

		private static OptionsResolver ReduceForm() { return Load("Adobe-CNS1", "UniCNS-UTF16-H"); }

		private static OptionsResolver GenerateBuilder() { return Load("Adobe-GB1", "UniGB-UCS2-H"); }

		private static OptionsResolver ConnectDeployment() { return Load("Adobe-GB1", "UniGB-UTF16-H"); }

		private static OptionsResolver SearchWindow() { return Load("Adobe-GB1", "GBK-EUC-H"); }

		private static OptionsResolver AllocateView() { return Load("Adobe-GB1", "GBK2K-H"); }

		private static OptionsResolver OpenVector() { return Load("Adobe-Japan1", "UniJIS-UCS2-H"); }

		private static OptionsResolver ConnectMenu() { return Load("Adobe-Korea1", "KSCpc-EUC-H"); }

		private static OptionsResolver NavigateAssembly() { return Load("Adobe-Korea1", "KSCms-UHC-H"); }

		private static OptionsResolver ViewDockingPane() { return Load("Adobe-Korea1", "KSC-EUC-H"); }

		private static OptionsResolver SortGroup() { return Load("Adobe-Korea1", "UniKS-UCS2-H"); }

		private static OptionsResolver NavigateToolbox() { return Load("Adobe-Korea1", "UniKS-UTF16-H"); }
	}
}
