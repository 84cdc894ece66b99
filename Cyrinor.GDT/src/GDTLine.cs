/*
 * Holds one GDT line: the raw text without CR LF, the parsed tag and the text after the tag. A new
 * line's raw text is a single space, which contains no tag.
 */
namespace Cyrinor
{
    public class GDTLine
    {
        private string Line;
        private GDTTAGS FieldIdentifier;
        
        private string FieldContent;
        public GDTLine()
        {
            Line = " "; 
        }
        public GDTTAGS FieldType
        {
            get { return FieldIdentifier; }
            set { FieldIdentifier = value; }
        }
        public string GdtLine
        {
            get { return Line; }
            set { Line = value; }
        }
        public string Content
        {
            get { return FieldContent; }
            set { FieldContent = value; }
        }
    }
}
