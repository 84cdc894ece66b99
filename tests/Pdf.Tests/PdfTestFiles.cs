using System;
using System.Diagnostics;
using System.IO;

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
        /// Asserts that qpdf finds no error and no warning in the file.
        /// </summary>
        internal static void AssertValid(string path, string password = null)
        {
            var result = Qpdf(password != null ? "--check --password=" + password : "--check", path);
            Assert.True(result.ExitCode == 0, result.Output);
        }
    }
}
