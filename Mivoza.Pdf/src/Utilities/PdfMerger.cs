using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Utilities
{
    /// <summary>
    /// Joins the pages of several PDF files into one file.
    /// </summary>
    public class PdfMerger
    {
        /// <summary>
        /// Writes to outputFileName a file holding the pages of inputFileNames in order.
        /// </summary>
        public static void MergeFiles(string outputFileName, string[] inputFileNames)
        {
            List<Stream> inputs = new List<Stream>();
            try
            {
                PdfFixedDocument document = new PdfFixedDocument();
                for (int i = 0; i < inputFileNames.Length; i++)
                {
                    Stream input = new FileStream(inputFileNames[i], FileMode.Open, FileAccess.Read, FileShare.Read);
                    inputs.Add(input);
                    PdfFile file = new PdfFile(input);
                    if (file.PageCount > 0)
                    {
                        foreach (PdfPage page in file.ExtractPages(0, file.PageCount - 1))
                        {
                            document.Pages.Add(page);
                        }
                    }
                }

                // The inputs stay open until the save, which reads stream data loaded lazily.
                document.Save(outputFileName);
            }
            finally
            {
                foreach (Stream input in inputs)
                {
                    input.Dispose();
                }
            }
        }
    }
}
