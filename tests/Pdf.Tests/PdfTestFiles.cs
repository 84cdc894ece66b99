using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Pdf.Tests
{
    /// <summary>
    /// Temporary files and the external checker (Debian's qpdf) shared by the PDF tests.
    /// </summary>
    internal static class PdfTestFiles
    {
        internal static string NewPath()
        {
            return Path.Combine(Path.GetTempPath(), "pdftest-" + Guid.NewGuid().ToString("N") + ".pdf");
        }

        /// <summary>
        /// Runs a command-line tool; returns its exit code and output (standard output, then error).
        /// </summary>
        internal static (int ExitCode, string Output) Run(string tool, string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo(tool, arguments);
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output);
            }
        }

        /// <summary>
        /// Runs qpdf with the arguments and the file; returns its exit code and output.
        /// </summary>
        internal static (int ExitCode, string Output) Qpdf(string arguments, string path)
        {
            return Run("qpdf", arguments + " \"" + path + "\"");
        }

        /// <summary>
        /// Returns what Debian's pdfinfo (poppler-utils) reports for the file.
        /// </summary>
        internal static string PdfInfo(string path, string userPassword)
        {
            return Run("pdfinfo", (userPassword != null ? "-upw " + userPassword + " " : "") + "\"" + path + "\"").Output;
        }

        /// <summary>
        /// Writes a PDF whose objects are numbered from 1 in the given order (object 1 is the
        /// catalog), with a cross-reference table, for input the library cannot make itself.
        /// </summary>
        internal static byte[] RawPdf(params string[] objects)
        {
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            StringBuilder xref = new StringBuilder("xref\n0 " + (objects.Length + 1) + "\n0000000000 65535 f \n");
            for (int i = 0; i < objects.Length; i++)
            {
                xref.Append(pdf.Length.ToString("D10")).Append(" 00000 n \n");
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int start = pdf.Length;
            pdf.Append(xref).Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(start).Append("\n%%EOF\n");
            return Encoding.Latin1.GetBytes(pdf.ToString());
        }

        /// <summary>
        /// A stream object with the given dictionary entries and data.
        /// </summary>
        internal static string RawStream(string entries, string data)
        {
            return "<< " + entries + " /Length " + data.Length + " >>\nstream\n" + data + "\nendstream";
        }

        /// <summary>
        /// Asserts that qpdf finds no error and no warning in the file.
        /// </summary>
        internal static void AssertValid(string path, string password = null)
        {
            var result = Qpdf(password != null ? "--check --password=" + password : "--check", path);
            Assert.True(result.ExitCode == 0, result.Output);
        }
    }
}
