using System.IO;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// The predefined CMaps that are not built in: read from the Adobe CMap files that Debian's
    /// poppler-data installs; a CMap whose file is not installed is not supported.
    /// </summary>
    internal partial class FileSite
    {
        private const string CMapFolder = "/usr/share/poppler/cMap";

        private static FileSite Load(string collection, string name)
        {
            string path = Path.Combine(CMapFolder, collection, name);
            if (!File.Exists(path))
            {
                throw new System.NotSupportedException("The CMap " + name + " is not installed (poppler-data).");
            }
            PdfCosStream stream = new PdfCosStream();
            stream.Stream = File.ReadAllBytes(path);
            FileSite site = RebuildTextFile(stream);
            site.BatchBuildClient = name;
            site.CloseAspect = !name.EndsWith("-V");
            return site;
        }

        private static FileSite UncheckStore() { return Load("Adobe-CNS1", "Adobe-CNS1-UCS2"); }

        private static FileSite AllocateDockingPane() { return Load("Adobe-GB1", "Adobe-GB1-UCS2"); }

        private static FileSite AttachProject() { return Load("Adobe-Japan1", "Adobe-Japan1-UCS2"); }

        private static FileSite QuoteBitmap() { return Load("Adobe-Korea1", "Adobe-Korea1-UCS2"); }

        private static FileSite SplitPciture() { return Load("Adobe-Japan1", "83pv-RKSJ-H"); }

        private static FileSite ConnectBuilder() { return Load("Adobe-Japan1", "90ms-RKSJ-H"); }

        private static FileSite AllocateAssistant() { return Load("Adobe-Japan1", "90msp-RKSJ-H"); }

        private static FileSite QuoteReference() { return Load("Adobe-CNS1", "UniCNS-UCS2-H"); }

        private static FileSite ReduceForm() { return Load("Adobe-CNS1", "UniCNS-UTF16-H"); }

        private static FileSite GenerateBuilder() { return Load("Adobe-GB1", "UniGB-UCS2-H"); }

        private static FileSite ConnectDockingPane() { return Load("Adobe-GB1", "UniGB-UCS2-V"); }

        private static FileSite ConnectDeployment() { return Load("Adobe-GB1", "UniGB-UTF16-H"); }

        private static FileSite SearchWindow() { return Load("Adobe-GB1", "GBK-EUC-H"); }

        private static FileSite AllocateView() { return Load("Adobe-GB1", "GBK2K-H"); }

        private static FileSite OpenVector() { return Load("Adobe-Japan1", "UniJIS-UCS2-H"); }

        private static FileSite NavigateAssembly() { return Load("Adobe-Korea1", "KSCms-UHC-H"); }

        private static FileSite SortGroup() { return Load("Adobe-Korea1", "UniKS-UCS2-H"); }

        private static FileSite NavigateToolbox() { return Load("Adobe-Korea1", "UniKS-UTF16-H"); }
    }
}
