using System.Drawing.Printing;

namespace Cyrinor.PDF
{
    /// <summary>
    /// Windows printer queries of the print paths.
    /// </summary>
    internal static class Printer
    {
        /// <summary>
        /// Tells whether the named printer prints in colour; an empty name asks the default printer.
        /// </summary>
        public static bool SupportsColor(string printerName)
        {
            PrinterSettings printerSettings = new PrinterSettings();
            if (!string.IsNullOrEmpty(printerName))
            {
                printerSettings.PrinterName = printerName;
            }
            return printerSettings.SupportsColor;
        }
    }
}
