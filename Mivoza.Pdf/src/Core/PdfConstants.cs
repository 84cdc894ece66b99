using System;

namespace Mivoza.Pdf.Core
{
    /// <summary>
    /// Bit values of PDF dictionary entries.
    /// </summary>
    internal static class PdfConstants
    {
        /// <summary>
        /// The bits of a submit-form action's /Flags entry.
        /// </summary>
        [Flags]
        internal enum PdfSubmitFormActionGeneralFlags
        {
            Include = 1,
            IncludeNoValueFields = 1 << 1,
            HTML = 1 << 2,
            HttpGet = 1 << 3,
            Coordinates = 1 << 4,
            XFDF = 1 << 5,
            AppendSaves = 1 << 6,
            Annotations = 1 << 7,
            Pdf = 1 << 8,
            CanonicalDateTimeFormat = 1 << 9,
            ExcludeNonUserAnnotations = 1 << 10,
            ExcludeFKey = 1 << 11,
            EmbedForm = 1 << 13
        }
    }
}
