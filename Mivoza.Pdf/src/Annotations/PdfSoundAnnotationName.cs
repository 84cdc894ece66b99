/*
 * Holds the two sound icon names, and IsKnownName checks for an exact, case-sensitive match
 * against either one.
 */
namespace Mivoza.Pdf.Annotations
{
    public class PdfSoundAnnotationName
    {
        public PdfSoundAnnotationName()
        {
        }

        public const string Speaker = "Speaker";
        public const string Microphone = "Microphone";

        internal static bool IsKnownName( string name )
        {
            return name == Speaker || name == Microphone;
        }
    }
}
