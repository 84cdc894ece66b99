namespace Mivoza.Pdf.Annotations
{
    ///<summary>
    ///The name of a text annotation.</summary>
    public class PdfTextAnnotationName
    {
        /// <summary>
        /// Specifies a comment annotation icon.
        /// </summary>
        public const string Comment = "Comment";
        /// <summary>
        /// Specifies a check annotation icon
        /// </summary>
        public const string Check = "Check";
        /// <summary>
        /// Specifies a circle annotation icon
        /// </summary>
        public const string Circle = "Circle";
        /// <summary>
        /// Specifies a cross annotation icon
        /// </summary>
        public const string Cross = "Cross";
        /// <summary>
        /// Specifies a help annotation icon
        /// </summary>
        public const string Help = "Help";
        /// <summary>
        /// Specifies an insert annotation icon
        /// </summary>
        public const string Insert = "Insert";
        /// <summary>
        /// Specifies a key annotation icon
        /// </summary>
        public const string Key = "Key";
        /// <summary>
        /// Specifies a new paragraph annotation icon
        /// </summary>
        public const string NewParagraph = "NewParagraph";
        /// <summary>
        /// Specifies a note annotation icon
        /// </summary>
        public const string Note = "Note";
        /// <summary>
        /// Specifies a paragraph annotation icon
        /// </summary>
        public const string Paragraph = "Paragraph";
        /// <summary>
        /// Specifies a right arrow annotation icon
        /// </summary>
        public const string RightArrow = "RightArrow";
        /// <summary>
        /// Specifies a right pointer annotation icon
        /// </summary>
        public const string RightPointer = "RightPointer";
        /// <summary>
        /// Specifies a star annotation icon
        /// </summary>
        public const string Star = "Star";
        /// <summary>
        /// Specifies an up arrow annotation icon
        /// </summary>
        public const string UpArrow = "UpArrow";
        /// <summary>
        /// Specifies an up-left arrow annotation icon
        /// </summary>
        public const string UpLeftArrow = "UpLeftArrow";

        /// <summary>
        /// Returns true only when the name matches one of the icon constants above, compared
        /// case-sensitively by ordinal string equality. Any other string, including null or an
        /// empty string, falls through to false. A new icon constant must also be added as a case
        /// here, or it will be reported as unknown.
        /// </summary>
        internal static bool IsKnownName(string name)
        {
            // A switch on string with constant cases gives exact matching, so "note" or "Note " is
            // not accepted.
            switch (name)
            {
                case Comment:
                case Check:
                case Circle:
                case Cross:
                case Help:
                case Insert:
                case Key:
                case NewParagraph:
                case Note:
                case Paragraph:
                case RightArrow:
                case RightPointer:
                case Star:
                case UpArrow:
                case UpLeftArrow:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
    }
}
