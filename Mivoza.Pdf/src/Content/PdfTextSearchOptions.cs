using System;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// How text is searched for in a page.
    /// </summary>
    [Flags]
    public enum PdfTextSearchOptions
    {
        /// <summary>
        /// Letter case is ignored (no case-sensitive flag).
        /// </summary>
        CaseInsensitiveSearch = 0,
        /// <summary>
        /// Letter case must match.
        /// </summary>
        CaseSensitiveSearch = 1,
        /// <summary>
        /// A match must be a whole word.
        /// </summary>
        WholeWordSearch = 2,
        /// <summary>
        /// The text searched for is a regular expression.
        /// </summary>
        RegExSearch = 4,
        /// <summary>
        /// Lines are joined without a space between them.
        /// </summary>
        IgnoreNewLineSpace = 8
    }
}
