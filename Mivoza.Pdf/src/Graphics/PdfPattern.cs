/*
 * Builds a pattern object from a pattern dictionary read from a PDF. CreateFromCosDictionary
 * switches on /PatternType. Type 1 wraps the dictionary as a form object and picks a colored or an
 * uncolored tiling pattern by /PaintType, while type 2 builds a shading pattern from /Shading.
 * Other type values, other paint types, or a missing shading dictionary give null. The base
 * PatternContent is null, and subclasses supply the real dictionary.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents the base class for pattens.
    /// </summary>
    public abstract class PdfPattern
    {
        #region PdfPattern()

        /// <summary>
        /// Initializes a new instance of the <see cref="Mivoza.Pdf.Graphics.PdfPattern"/> class.
        /// </summary>
        protected PdfPattern()
        {
        }

        #endregion

        #region PatternContent

        internal virtual PdfCosDictionaryContainer PatternContent
        {
            get
            {
                return null;
            }
        }

        #endregion

        internal static PdfPattern CreateFromCosDictionary(PdfCosDictionary patternDictionary)
        {
            PdfPattern pattern = null;
            int patternType = patternDictionary.GetInt(PdfNames.PatternType, 0);

            switch (patternType)
            {
                case 1:
                    PdfFormXObject formXObject = new PdfFormXObject(patternDictionary as PdfCosStream);

                    int paintType = patternDictionary.GetInt(PdfNames.PaintType, 0);

                    switch (paintType)
                    {
                        case 1:
                            // The 1×1 cell only satisfies the constructor, because the container
                            // is then replaced with the loaded form, so the steps and the matrix
                            // come from the source dictionary.
                            pattern = new PdfColoredTilingPattern(1, 1);
                            (pattern as PdfColoredTilingPattern).PatternContainer = formXObject;
                            break;

                        case 2:
                            pattern = new PdfUncoloredTilingPattern(1, 1);
                            (pattern as PdfUncoloredTilingPattern).PatternContainer = formXObject;
                            break;
                    }
                    break;

                case 2:
                    PdfCosDictionary shadingDict = patternDictionary[PdfNames.Shading] as PdfCosDictionary;

                    if (shadingDict != null)
                    {
                        pattern = new PdfShadingPattern(PdfShading.CreateFromCosDictionary(shadingDict));
                    }

                    break;
            }

            return pattern;
        }
    }
}
