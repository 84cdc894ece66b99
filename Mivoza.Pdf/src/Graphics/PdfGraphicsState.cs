/*
 * Tracks the graphics and text state of a content stream as it is written, so that operators are
 * emitted only when a value actually changes. The two Apply methods compare a pen or brush against
 * the stored stroke or fill settings and register color space and pattern resources with the
 * container. They then write the needed operators through ContentOperatorWriter and store the new
 * values, so the next call compares against them. The copy constructor makes a snapshot of the
 * state: its arrays are cloned, while color spaces, the font dictionary and the path object are
 * shared by reference.
 */
using System;
using System.IO;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class PdfGraphicsState
    {
        /// <summary>
        /// Path object attached to this state. The default constructor sets it to null, and copies
        /// share the same instance.
        /// </summary>
        private PdfPathVisualObject pathVisualObject;

        /// <summary>
        /// Free-form label, empty by default and carried unchanged into copies.
        /// </summary>
        private string stateLabel;

        /// <summary>
        /// Current stroke components, expressed in strokeColorSpace. Apply(pen) compares new pens
        /// against this array and replaces it with the pen's own component array.
        /// </summary>
        private double[] strokeColor;

        private PdfColorSpace strokeColorSpace;

        /// <summary>
        /// Resource names for the stroke side. The Apply methods never update these ID fields; only
        /// the constructors and setters change them.
        /// </summary>
        private string strokePatternColorID;

        private string strokeColorSpaceID;

        private double[] fillColor;

        private PdfColorSpace fillColorSpace;

        private string fillPatternColorID;

        private string fillColorSpaceID;

        /// <summary>
        /// Starts at 1.0; Apply(pen) writes a line width operator only when the pen's width differs
        /// from this value.
        /// </summary>
        private double lineWidth;

        private double miterLimit;

        private PdfLineCap lineCap;

        private PdfLineJoin lineJoin;

        private PdfBlendMode blendMode;

        private double strokeAlpha;

        private double fillAlpha;

        private double dashPhase;

        /// <summary>
        /// An empty array (the default) means a solid line; Apply(pen) may store null here when the
        /// pen has no pattern.
        /// </summary>
        private double[] dashPattern;

        private PdfMatrix ctm;

        /// <summary>
        /// Read by GetFontNameWithoutSubsetTag. It stays null until it is set, so the font name is
        /// empty until then.
        /// </summary>
        private PdfCosDictionary fontDictionary;

        /// <summary>
        /// The default constructor does not set this, nor the font dictionary ID, so they start at
        /// 0 and null.
        /// </summary>
        private double fontSize;

        private string fontDictionaryID;

        /// <summary>
        /// Text matrix and text line matrix. Each starts as a new PdfMatrix and is rebuilt from the
        /// source in copies.
        /// </summary>
        private PdfMatrix tm;

        private PdfMatrix tlm;

        private double characterSpacing;

        private double wordSpacing;

        /// <summary>
        /// Defaults to 1.0, meaning unscaled.
        /// </summary>
        private double horizontalScaling;

        private double textLeading;

        private PdfTextRenderingMode textRenderingMode;

        private double textRise;

        /// <summary>
        /// Starts at 0 and is copied into snapshots. Nothing in this class changes it except the
        /// setter.
        /// </summary>
        private int clipDepth;

        /// <summary>
        /// Starts from PDF's initial state: DeviceGray for both stroke and fill with one component
        /// 0.0 (black), full opacity, width 1, flat caps, miter joins with limit 10, a solid dash,
        /// normal blending and fill-only text rendering.
        /// </summary>
        public PdfGraphicsState()
        {
            strokeColorSpace = new PdfGrayColorSpace();
            strokeColorSpaceID = "/DeviceGray";
            strokePatternColorID = "";
            strokeColor = new double[1];
            fillColorSpace = new PdfGrayColorSpace();
            fillColorSpaceID = "/DeviceGray";
            fillPatternColorID = "";
            fillColor = new double[1];
            strokeAlpha = 1.0;
            fillAlpha = 1.0;
            lineWidth = 1.0;
            lineCap = PdfLineCap.Flat;
            lineJoin = PdfLineJoin.Miter;
            dashPhase = 0.0;
            dashPattern = new double[0];
            miterLimit = 10.0;
            ctm = new PdfMatrix();
            tm = new PdfMatrix();
            tlm = new PdfMatrix();
            characterSpacing = 0.0;
            wordSpacing = 0.0;
            horizontalScaling = 1.0;
            textLeading = 0.0;
            textRenderingMode = PdfTextRenderingMode.FillText;
            textRise = 0.0;
            clipDepth = 0;
            blendMode = PdfBlendMode.Normal;
            stateLabel = "";
            pathVisualObject = null;
        }

        /// <summary>
        /// Each array is cloned, so editing the copy's components leaves the source unchanged, and
        /// a null array in the source stays null here. Matrices are rebuilt with the PdfMatrix
        /// constructor that takes a source matrix. Color spaces, the font dictionary and the path
        /// visual object are shared references, so a change to one of those objects shows through
        /// both states.
        /// </summary>
        public PdfGraphicsState(PdfGraphicsState source)
        {
            strokeColorSpace = source.StrokeColorSpace;
            strokeColorSpaceID = source.StrokeColorSpaceID;
            strokePatternColorID = source.StrokePatternColorID;
            // Needed because the setters accept null arrays.
            if (source.StrokeColor != null)
            {
                strokeColor = (double[])source.StrokeColor.Clone();
            }
            fillColorSpace = source.FillColorSpace;
            fillColorSpaceID = source.FillColorSpaceID;
            fillPatternColorID = source.FillPatternColorID;
            if (source.FillColor != null)
            {
                fillColor = (double[])source.FillColor.Clone();
            }
            strokeAlpha = source.StrokeAlpha;
            fillAlpha = source.FillAlpha;
            lineWidth = source.LineWidth;
            lineCap = source.LineCap;
            lineJoin = source.LineJoin;
            dashPhase = source.DashPhase;
            if (source.DashPattern != null)
            {
                dashPattern = (double[])source.DashPattern.Clone();
            }
            miterLimit = source.MiterLimit;
            ctm = new PdfMatrix(source.CTM);
            tm = new PdfMatrix(source.Tm);
            tlm = new PdfMatrix(source.Tlm);
            characterSpacing = source.CharacterSpacing;
            wordSpacing = source.WordSpacing;
            horizontalScaling = source.HorizontalScaling;
            textLeading = source.TextLeading;
            textRenderingMode = source.TextRenderingMode;
            textRise = source.TextRise;
            fontSize = source.FontSize;
            fontDictionaryID = source.FontDictionaryID;
            fontDictionary = source.FontDictionary;
            clipDepth = source.ClipDepth;
            blendMode = source.BlendMode;
            stateLabel = source.StateLabel;
            pathVisualObject = source.pathVisualObject;
        }

        internal PdfPathVisualObject PathVisualObject
        {
            get
            {
                return pathVisualObject;
            }
            set
            {
                pathVisualObject = value;
            }
        }

        internal string StateLabel
        {
            get
            {
                return stateLabel;
            }
            set
            {
                stateLabel = value;
            }
        }

        /// <summary>
        /// Returns the live array rather than a copy, so edits to it change the values Apply
        /// compares against.
        /// </summary>
        public virtual double[] StrokeColor
        {
            get
            {
                return strokeColor;
            }
            set
            {
                strokeColor = value;
            }
        }

        public PdfColorSpace StrokeColorSpace
        {
            get
            {
                return strokeColorSpace;
            }
            set
            {
                strokeColorSpace = value;
            }
        }

        public string StrokePatternColorID
        {
            get
            {
                return strokePatternColorID;
            }
            set
            {
                strokePatternColorID = value;
            }
        }

        public string StrokeColorSpaceID
        {
            get
            {
                return strokeColorSpaceID;
            }
            set
            {
                strokeColorSpaceID = value;
            }
        }

        public virtual double[] FillColor
        {
            get
            {
                return fillColor;
            }
            set
            {
                fillColor = value;
            }
        }

        public PdfColorSpace FillColorSpace
        {
            get
            {
                return fillColorSpace;
            }
            set
            {
                fillColorSpace = value;
            }
        }

        public string FillPatternColorID
        {
            get
            {
                return fillPatternColorID;
            }
            set
            {
                fillPatternColorID = value;
            }
        }

        public string FillColorSpaceID
        {
            get
            {
                return fillColorSpaceID;
            }
            set
            {
                fillColorSpaceID = value;
            }
        }

        public double LineWidth
        {
            get
            {
                return lineWidth;
            }
            set
            {
                lineWidth = value;
            }
        }

        public double MiterLimit
        {
            get
            {
                return miterLimit;
            }
            set
            {
                miterLimit = value;
            }
        }

        public PdfLineCap LineCap
        {
            get
            {
                return lineCap;
            }
            set
            {
                lineCap = value;
            }
        }

        public PdfLineJoin LineJoin
        {
            get
            {
                return lineJoin;
            }
            set
            {
                lineJoin = value;
            }
        }

        public PdfBlendMode BlendMode
        {
            get
            {
                return blendMode;
            }
            set
            {
                blendMode = value;
            }
        }

        public double StrokeAlpha
        {
            get
            {
                return strokeAlpha;
            }
            set
            {
                strokeAlpha = value;
            }
        }

        public double FillAlpha
        {
            get
            {
                return fillAlpha;
            }
            set
            {
                fillAlpha = value;
            }
        }

        public double DashPhase
        {
            get
            {
                return dashPhase;
            }
            set
            {
                dashPhase = value;
            }
        }

        /// <summary>
        /// Also returns and stores the array itself, without cloning.
        /// </summary>
        public double[] DashPattern
        {
            get
            {
                return dashPattern;
            }
            set
            {
                dashPattern = value;
            }
        }

        /// <summary>
        /// The setter stores the given matrix reference; it does not copy it.
        /// </summary>
        public PdfMatrix CTM
        {
            get
            {
                return ctm;
            }
            set
            {
                ctm = value;
            }
        }

        public PdfCosDictionary FontDictionary
        {
            get
            {
                return fontDictionary;
            }
            set
            {
                fontDictionary = value;
            }
        }

        public double FontSize
        {
            get
            {
                return fontSize;
            }
            set
            {
                fontSize = value;
            }
        }

        public string FontDictionaryID
        {
            get
            {
                return fontDictionaryID;
            }
            set
            {
                fontDictionaryID = value;
            }
        }

        public PdfMatrix Tm
        {
            get
            {
                return tm;
            }
            set
            {
                tm = value;
            }
        }

        public PdfMatrix Tlm
        {
            get
            {
                return tlm;
            }
            set
            {
                tlm = value;
            }
        }

        public double CharacterSpacing
        {
            get
            {
                return characterSpacing;
            }
            set
            {
                characterSpacing = value;
            }
        }

        public double WordSpacing
        {
            get
            {
                return wordSpacing;
            }
            set
            {
                wordSpacing = value;
            }
        }

        public double HorizontalScaling
        {
            get
            {
                return horizontalScaling;
            }
            set
            {
                horizontalScaling = value;
            }
        }

        public double TextLeading
        {
            get
            {
                return textLeading;
            }
            set
            {
                textLeading = value;
            }
        }

        public PdfTextRenderingMode TextRenderingMode
        {
            get
            {
                return textRenderingMode;
            }
            set
            {
                textRenderingMode = value;
            }
        }

        public double TextRise
        {
            get
            {
                return textRise;
            }
            set
            {
                textRise = value;
            }
        }

        /// <summary>
        /// Carried through copies like the other fields.
        /// </summary>
        public int ClipDepth
        {
            get
            {
                return clipDepth;
            }
            set
            {
                clipDepth = value;
            }
        }

        /// <summary>
        /// Brings the stroke settings in line with pen. Each setting that differs produces one
        /// operator and is then recorded as current. A null pen writes nothing. A pen with a null
        /// color skips the color step but still checks width, cap, join and dash. The checks run in
        /// that order, so a color space operator always precedes its color operator in the stream.
        /// </summary>
        internal void Apply(Stream stream, PdfPen pen, PdfContentStreamContainer container)
        {
            if (pen != null)
            {
                if (pen.Color != null)
                {
                    string colorSpaceName = "";
                    string patternName = null;
                    double[] patternPaintColor = null;
                    // Pattern color spaces need a pattern resource name in addition to the color
                    // space name.
                    if (pen.Color.ColorSpace.Type == PdfColorSpaceType.Pattern)
                    {
                        PdfPattern pattern = (pen.Color.ColorSpace as PdfPatternColorSpace).Pattern;
                        // An uncolored tiling pattern takes its color from the pen, which must be
                        // a PdfPatternPen carrying UncoloredPatternPaintColor. If that color is
                        // missing, the ArgumentException is thrown before any resource is
                        // registered or any operator is written. Otherwise the paint color's space
                        // and the pattern space are both registered. Slot 1 of the pattern space's
                        // array is then set to the paint space's resource name, so the array names
                        // that underlying space.
                        if (pattern is PdfUncoloredTilingPattern)
                        {
                            PdfPatternPen patternPen = pen as PdfPatternPen;
                            if (patternPen.UncoloredPatternPaintColor == null)
                            {
                                throw new ArgumentException("The pattern pen uses an uncolored pattern but it does not specify a color for painting the pattern.");
                            }
                            patternPaintColor = patternPen.UncoloredPatternPaintColor.Components;
                            string paintColorSpaceName = container.AddColorSpaceResource(patternPen.UncoloredPatternPaintColor.ColorSpace);
                            colorSpaceName = container.AddColorSpaceResource(pen.Color.ColorSpace);
                            (pen.Color.ColorSpace as PdfPatternColorSpace).CosArray[1] = new PdfCosName(paintColorSpaceName);
                        }
                        else
                        {
                            // Colored patterns use the plain /Pattern space and carry no paint
                            // components, so patternPaintColor stays null.
                            colorSpaceName = "/Pattern";
                        }
                        // The pattern is registered for both colored and uncolored patterns; a
                        // non-null patternName later selects the pattern operator.
                        patternName = container.AddPatternResource(pattern);
                    }
                    else
                    {
                        // Ordinary color spaces only need their resource name.
                        colorSpaceName = container.AddColorSpaceResource(pen.Color.ColorSpace);
                    }
                    // Nothing is written for the color when the pen's color reports the current
                    // stroke components.
                    if (!pen.Color.HasComponents(strokeColor))
                    {
                        // The space operator is written only when the space changes. A color or
                        // pattern operator follows in every branch, because in PDF, setting a
                        // color space also resets the current color.
                        if (!pen.Color.ColorSpace.Equals(strokeColorSpace))
                        {
                            ContentOperatorWriter.SetStrokeColorSpace(stream, colorSpaceName);
                        }
                        // Stores the pen's own component array, not a copy.
                        strokeColor = pen.Color.Components;
                        strokeColorSpace = pen.Color.ColorSpace;
                        // There are three cases: no pattern writes the plain components, a colored
                        // pattern writes only its name, and an uncolored pattern writes its name
                        // followed by the paint components.
                        if (patternName == null)
                        {
                            ContentOperatorWriter.SetStrokeColor(stream, strokeColorSpace, strokeColor, 0, strokeColor.Length);
                        }
                        else if (patternPaintColor == null)
                        {
                            ContentOperatorWriter.SetStrokePattern(stream, strokeColorSpace, patternName, null, 0, 0);
                        }
                        else
                        {
                            ContentOperatorWriter.SetStrokePattern(stream, strokeColorSpace, patternName, patternPaintColor, 0, patternPaintColor.Length);
                        }
                    }
                }
                // Uses exact double equality, so even a tiny difference such as 1.0 against
                // 1.0000001 emits a new operator.
                if (pen.Width != lineWidth)
                {
                    lineWidth = pen.Width;
                    ContentOperatorWriter.SetLineWidth(stream, lineWidth);
                }
                if (pen.LineCap != lineCap)
                {
                    lineCap = pen.LineCap;
                    ContentOperatorWriter.SetLineCap(stream, (int)lineCap);
                }
                if (pen.LineJoin != lineJoin)
                {
                    lineJoin = pen.LineJoin;
                    ContentOperatorWriter.SetLineJoin(stream, (int)lineJoin);
                }
                // A change in either the phase or the array rewrites both. The stored array is a
                // clone, so later edits to the pen's array do not reach this state.
                if (pen.DashOffset != dashPhase || pen.DashPattern != dashPattern)
                {
                    dashPhase = pen.DashOffset;
                    dashPattern = (((pen.DashPattern != null) ? ((double[])pen.DashPattern.Clone()) : null));
                    ContentOperatorWriter.SetDash(stream, dashPattern, dashPhase);
                }
            }
        }

        /// <summary>
        /// The fill-side counterpart of Apply(pen); only the color is involved. A null brush, or a
        /// brush with a null color, writes nothing. Each branch that writes an operator returns
        /// straight after it.
        /// </summary>
        internal void Apply(Stream stream, PdfBrush brush, PdfContentStreamContainer container)
        {
            if (brush != null && brush.Color != null)
            {
                string colorSpaceName = "";
                string patternName = null;
                double[] patternPaintColor = null;
                if (brush.Color.ColorSpace.Type == PdfColorSpaceType.Pattern)
                {
                    PdfPattern pattern = (brush.Color.ColorSpace as PdfPatternColorSpace).Pattern;
                    if (pattern is PdfUncoloredTilingPattern)
                    {
                        PdfPatternBrush patternBrush = brush as PdfPatternBrush;
                        // Fails before any resource is registered or any operator is written.
                        if (patternBrush.UncoloredPatternPaintColor == null)
                        {
                            throw new ArgumentException("The pattern brush uses an uncolored pattern but it does not specify a color for painting the pattern.");
                        }
                        patternPaintColor = patternBrush.UncoloredPatternPaintColor.Components;
                        string paintColorSpaceName = container.AddColorSpaceResource(patternBrush.UncoloredPatternPaintColor.ColorSpace);
                        // Slot 1 of the pattern space's array receives the paint space's resource
                        // name, just as on the stroke side.
                        colorSpaceName = container.AddColorSpaceResource(brush.Color.ColorSpace);
                        (brush.Color.ColorSpace as PdfPatternColorSpace).CosArray[1] = new PdfCosName(paintColorSpaceName);
                    }
                    else
                    {
                        colorSpaceName = "/Pattern";
                    }
                    patternName = container.AddPatternResource(pattern);
                }
                else
                {
                    colorSpaceName = container.AddColorSpaceResource(brush.Color.ColorSpace);
                }
                // When the components already match, neither the fill space nor the fill color is
                // written.
                if (!brush.Color.HasComponents(fillColor))
                {
                    if (!brush.Color.ColorSpace.Equals(fillColorSpace))
                    {
                        ContentOperatorWriter.SetFillColorSpace(stream, colorSpaceName);
                    }
                    // Stores the brush's own component array.
                    fillColor = brush.Color.Components;
                    fillColorSpace = brush.Color.ColorSpace;
                    // A plain color writes its components, a colored pattern writes only its name,
                    // and an uncolored pattern writes its name plus the paint components.
                    if (patternName == null)
                    {
                        ContentOperatorWriter.SetFillColor(stream, fillColorSpace, fillColor, 0, fillColor.Length);
                        return;
                    }
                    if (patternPaintColor == null)
                    {
                        ContentOperatorWriter.SetFillPattern(stream, fillColorSpace, patternName, null, 0, 0);
                        return;
                    }
                    ContentOperatorWriter.SetFillPattern(stream, fillColorSpace, patternName, patternPaintColor, 0, patternPaintColor.Length);
                }
            }
        }

        /// <summary>
        /// Returns the /BaseFont of the current font dictionary without any subset prefix.
        /// Everything up to and including the first '+' is dropped, so "/ABCDEF+Helvetica" gives
        /// "Helvetica". Without a '+', only a leading '/' is removed, so "/Helvetica" also gives
        /// "Helvetica". With no font dictionary, or no /BaseFont entry, the result is "".
        /// </summary>
        internal string GetFontNameWithoutSubsetTag()
        {
            string fontName = "";
            if (fontDictionary != null)
            {
                fontName = fontDictionary.GetString("/BaseFont", "");
                int subsetSeparator = fontName.IndexOf("+");
                if (subsetSeparator >= 0)
                {
                    // Cutting after the '+' also removes the leading slash, because the slash
                    // comes before the tag.
                    fontName = fontName.Substring(subsetSeparator + 1);
                }
                else if (fontName.StartsWith("/"))
                {
                    fontName = fontName.Substring(1);
                }
            }
            return fontName;
        }
    }
}
