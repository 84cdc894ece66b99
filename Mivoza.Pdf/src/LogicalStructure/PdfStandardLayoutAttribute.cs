/*
 * Exposes the layout attributes of a tagged-PDF structure element as typed properties, each of
 * which reads or writes one entry of the inherited CosDictionary and keeps no other state. The
 * constructor marks the dictionary with a Layout owner, so the properties can be set in any order
 * afterwards. Getters never throw for a missing entry or one of the wrong type; they return a
 * fixed default instead. Several numeric setters store a PDF name such as /Auto or /Normal for
 * out-of-range input, and the matching getter reads any non-number back as its sentinel (-1 or 1).
 * Enum-valued entries are stored as a slash followed by the enum member's name.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;
namespace Mivoza.Pdf.LogicalStructure
{
    /// <summary>
    /// Typed view over one layout attribute dictionary; every property goes through the base
    /// class's CosDictionary, so two instances wrapping the same dictionary see each other's
    /// writes.
    /// </summary>
    public class PdfStandardLayoutAttribute : PdfStructureElementAttribute
    {
        public PdfStandardLayoutAttribute()
        {
            // The owner entry /O is set to /Layout, which is what identifies the attribute set as
            // standard layout attributes under the PDF structure rules.
            CosDictionary[PdfNames.O] = PdfNames.Layout;
        }
        
        /// <summary>
        /// Placement is read by handing the stored string to ParseEnum with Block as the default;
        /// the setter writes "/" plus the enum member's name, e.g. Inline becomes /Inline, so
        /// member names must match the PDF spelling.
        /// </summary>
        public PdfStandardLayoutPlacement Placement
        {
            get
            {
                return PdfSyntaxHelper.ParseEnum<PdfStandardLayoutPlacement>(CosDictionary.GetKeyValueAsString(PdfNames.Placement, ""), PdfStandardLayoutPlacement.Block);
            }
            set
            {
                CosDictionary[PdfNames.Placement] = new PdfCosName("/" + value.ToString());
            }
        }
        
        public PdfStandardLayoutWritingMode WritingMode
        {
            // Decodes the stored name into one of eight writing modes, with left-to-right,
            // top-to-bottom as the result for a missing, unexpected or malformed value.
            get
            {
                var result = PdfStandardLayoutWritingMode.LeftToRightTopToBottom;
                string attributeValue = CosDictionary.GetKeyValueAsString(PdfNames.WritingMode, "");
                if (attributeValue != null)
                {
                    // Every known value is five characters including the leading slash, so any
                    // other length skips straight to the default.
                    switch (attributeValue.Length)
                    {
                        case 5:
                            {
                                // Index 1 is the first letter after the slash; it narrows the
                                // candidates to two before the exact string compare, e.g. "/TbLr"
                                // dispatches on 'T' and matches the second test.
                                switch (attributeValue[1])
                                {
                                    case 'L':
                                        if (attributeValue == "/LrTb")
                                        {
                                            result = PdfStandardLayoutWritingMode.LeftToRightTopToBottom;
                                            break;
                                        }
                                        if (attributeValue == "/LrBt")
                                        {
                                            result = PdfStandardLayoutWritingMode.LeftToRightBottomToTop;
                                            break;
                                        }
                                        break;
                                    case 'R':
                                        if (attributeValue == "/RlTb")
                                        {
                                            result = PdfStandardLayoutWritingMode.RightToLeftTopToBottom;
                                            break;
                                        }
                                        if (attributeValue == "/RlBt")
                                        {
                                            result = PdfStandardLayoutWritingMode.RightToLeftBottomToTop;
                                            break;
                                        }
                                        break;
                                    case 'T':
                                        if (attributeValue == "/TbRl")
                                        {
                                            result = PdfStandardLayoutWritingMode.TopToBottomRightToLeft;
                                            break;
                                        }
                                        if (attributeValue == "/TbLr")
                                        {
                                            result = PdfStandardLayoutWritingMode.TopToBottomLeftToRight;
                                            break;
                                        }
                                        break;
                                    case 'B':
                                        if (attributeValue == "/BtRl")
                                        {
                                            result = PdfStandardLayoutWritingMode.BottomToTopRightToLeft;
                                            break;
                                        }
                                        if (attributeValue == "/BtLr")
                                        {
                                            result = PdfStandardLayoutWritingMode.BottomToTopLeftToRight;
                                            break;
                                        }
                                        break;
                                }
                                break;
                            }
                    }
                }
                return result;
            }
            set
            {
                // Preset to /LrTb so that an enum value outside the eight cases, such as an
                // integer cast, still writes a valid name.
                string intValue = "/LrTb";

                switch (value)
                {
                    case PdfStandardLayoutWritingMode.LeftToRightTopToBottom:
                        intValue = "/LrTb";
                        break;
                    case PdfStandardLayoutWritingMode.RightToLeftTopToBottom:
                        intValue = "/RlTb";
                        break;
                    case PdfStandardLayoutWritingMode.TopToBottomRightToLeft:
                        intValue = "/TbRl";
                        break;
                    case PdfStandardLayoutWritingMode.TopToBottomLeftToRight:
                        intValue = "/TbLr";
                        break;
                    case PdfStandardLayoutWritingMode.LeftToRightBottomToTop:
                        intValue = "/LrBt";
                        break;
                    case PdfStandardLayoutWritingMode.RightToLeftBottomToTop:
                        intValue = "/RlBt";
                        break;
                    case PdfStandardLayoutWritingMode.BottomToTopRightToLeft:
                        intValue = "/BtRl";
                        break;
                    case PdfStandardLayoutWritingMode.BottomToTopLeftToRight:
                        intValue = "/BtLr";
                        break;
                }
                CosDictionary[PdfNames.WritingMode] = new PdfCosName(intValue);
            }
        }
        
        public PdfRgbColor BackgroundColor
        {
            // Converts a three-number array into an RGB color; a missing entry, a non-array, or an
            // array of any other length yields null.
            get
            {
                PdfRgbColor color = null;
                var colorAttr = (CosDictionary[PdfNames.BackgroundColor] as PdfCosArray);
                if (colorAttr != null)
                {
                    if (colorAttr.Length == 3)
                    {
                        double[] joinedColor = colorAttr.GetDoubleArray();
                        // Each component is scaled to 0–255 and rounded by adding 0.5 before the
                        // byte cast, e.g. 0.5 gives 128.0 and becomes 128, 1.0 gives 255.5 and
                        // becomes 255; this assumes components in the 0 to 1 range.
                        color = new PdfRgbColor((byte)(255 * joinedColor[0] + 0.5), (byte)(255 * joinedColor[1] + 0.5), (byte)(255 * joinedColor[2] + 0.5));
                    }
                }
                return color;
            }
            set
            {
                // Null is stored as null; otherwise the color's Components are written as a number
                // array.
                CosDictionary[PdfNames.BackgroundColor] = value == null ? null : new PdfCosArray(value.Components);
            }
        }
        
        public PdfRgbColor BorderColor
        {
            // Same decoding as BackgroundColor, applied to the border color entry; arrays not of
            // length three give null.
            get
            {
                PdfRgbColor color = null;
                var colorAttr = (CosDictionary[PdfNames.BorderColor] as PdfCosArray);
                if (colorAttr != null)
                {
                    if (colorAttr.Length == 3)
                    {
                        double[] joinedColor = colorAttr.GetDoubleArray();
                        color = new PdfRgbColor((byte)(255 * joinedColor[0] + 0.5), (byte)(255 * joinedColor[1] + 0.5), (byte)(255 * joinedColor[2] + 0.5));
                    }
                }
                return color;
            }
            set
            {
                // Null is stored as null; otherwise the color's Components are written as a number
                // array.
                CosDictionary[PdfNames.BorderColor] = value == null ? null : new PdfCosArray(value.Components);
            }
        }
        
        public PdfStandardLayoutBorderStyle BorderStyle
        {
            // Missing or unparsable values fall back to None via the default passed to ParseEnum;
            // the setter writes "/" plus the member name.
            get
            {
                return PdfSyntaxHelper.ParseEnum<PdfStandardLayoutBorderStyle>(CosDictionary.GetKeyValueAsString(PdfNames.BorderStyle, ""), PdfStandardLayoutBorderStyle.None);
            }
            set
            {
                CosDictionary[PdfNames.BorderStyle] = new PdfCosName("/" + value.ToString());
            }
        }
        
        public double BorderThickness
        {
            // Returns 0 when the entry is absent or holds something other than a single number.
            get
            {
                double borderThickness = 0;
                var borderThicknessAttr = CosDictionary[PdfNames.BorderThickness] as PdfCosNumber;
                if (borderThicknessAttr != null)
                {
                    borderThickness = borderThicknessAttr.Value;
                }
                return borderThickness;
            }
            set
            {
                CosDictionary[PdfNames.BorderThickness] = new PdfCosNumber(value);
            }
        }
        
        public double Padding
        {
            // Returns 0 when the entry is absent or is not a single number.
            get
            {
                double padding = 0;
                var paddingAttr = CosDictionary[PdfNames.Padding] as PdfCosNumber;
                if (paddingAttr != null)
                {
                    padding = paddingAttr.Value;
                }
                return padding;
            }
            set
            {
                CosDictionary[PdfNames.Padding] = new PdfCosNumber(value);
            }
        }
        
        public PdfRgbColor Color
        {
            // Same rounding as BackgroundColor, with both conditions folded into one test;
            // anything but a three-element array gives null.
            get
            {
                PdfRgbColor color = null;
                var colorAttr = (CosDictionary[PdfNames.Color] as PdfCosArray);
                if (colorAttr != null && colorAttr.Length == 3)
                {
                    double[] joinedColor = colorAttr.GetDoubleArray();
                    color = new PdfRgbColor((byte)(255 * joinedColor[0] + 0.5), (byte)(255 * joinedColor[1] + 0.5), (byte)(255 * joinedColor[2] + 0.5));
                }
                return color;
            }
            set
            {
                CosDictionary[PdfNames.Color] = value == null ? null : new PdfCosArray(value.Components);
            }
        }
        
        public double SpaceBefore
        {
            // A missing or non-numeric entry reads as 0.
            get
            {
                double spaceBefore = 0;
                var attr = CosDictionary[PdfNames.SpaceBefore] as PdfCosNumber;
                if (attr != null)
                {
                    spaceBefore = attr.Value;
                }
                return spaceBefore;
            }
            set
            {
                CosDictionary[PdfNames.SpaceBefore] = new PdfCosNumber(value);
            }
        }
        
        public double SpaceAfter
        {
            // A missing or non-numeric entry reads as 0.
            get
            {
                double spaceAfter = 0;
                var attr = CosDictionary[PdfNames.SpaceAfter] as PdfCosNumber;
                if (attr != null)
                {
                    spaceAfter = attr.Value;
                }
                return spaceAfter;
            }
            set
            {
                CosDictionary[PdfNames.SpaceAfter] = new PdfCosNumber(value);
            }
        }
        
        public double StartIndent
        {
            // A missing or non-numeric entry reads as 0.
            get
            {
                double startIndent = 0;
                var attr = CosDictionary[PdfNames.StartIndent] as PdfCosNumber;
                if (attr != null)
                {
                    startIndent = attr.Value;
                }
                return startIndent;
            }
            set
            {
                CosDictionary[PdfNames.StartIndent] = new PdfCosNumber(value);
            }
        }
        
        public double EndIndent
        {
            // A missing or non-numeric entry reads as 0.
            get
            {
                double endIndent = 0;
                var attr = CosDictionary[PdfNames.EndIndent] as PdfCosNumber;
                if (attr != null)
                {
                    endIndent = attr.Value;
                }
                return endIndent;
            }
            set
            {
                CosDictionary[PdfNames.EndIndent] = new PdfCosNumber(value);
            }
        }
        
        public double TextIndent
        {
            // A missing or non-numeric entry reads as 0.
            get
            {
                double textIndent = 0;
                var attr = CosDictionary[PdfNames.TextIndent] as PdfCosNumber;
                if (attr != null)
                {
                    textIndent = attr.Value;
                }
                return textIndent;
            }
            set
            {
                CosDictionary[PdfNames.TextIndent] = new PdfCosNumber(value);
            }
        }
        
        public PdfStandardLayoutTextAlign TextAlign
        {
            // Parsed with Start as the default; the setter writes "/" plus the member name, so the
            // enum names must match the PDF spelling.
            get
            {
                return PdfSyntaxHelper.ParseEnum<PdfStandardLayoutTextAlign>(CosDictionary.GetKeyValueAsString(PdfNames.TextAlign, ""), PdfStandardLayoutTextAlign.Start);
            }
            set
            {
                CosDictionary[PdfNames.TextAlign] = new PdfCosName("/" + value.ToString());
            }
        }
        
        public PdfStandardRectangle BoundingBox
        {
            // Builds a rectangle only from a four-element array; any other shape, or no entry,
            // returns null.
            get
            {
                PdfStandardRectangle rectangle = null;
                var rectangleAttr = CosDictionary[PdfNames.BBox] as PdfCosArray;
                if (rectangleAttr != null && rectangleAttr.Length == 4)
                {
                    rectangleAttr.GetDoubleArray();
                    rectangle = new PdfStandardRectangle(rectangleAttr.GetDoubleArray());
                }
                return rectangle;
            }
            set
            {
                // Null is stored as null; otherwise the rectangle's own CosArray is placed in the
                // dictionary.
                CosDictionary[PdfNames.BBox] = value == null ? null : value.CosArray;
            }
        }
        
        public double Width
        {
            // -1 means "not a number": both an absent entry and a stored /Auto name read as -1,
            // because the cast to PdfCosNumber fails for names.
            get
            {
                double width = -1;
                var attr = CosDictionary[PdfNames.Width] as PdfCosNumber;
                if (attr != null)
                {
                    width = attr.Value;
                }
                return width;
            }
            set
            {
                // Any negative value stores /Auto, which reads back as -1, e.g. setting -5 then
                // reading gives -1; zero and above are stored as numbers.
                if (value < 0)
                {
                    CosDictionary[PdfNames.Width] = new PdfCosName("/Auto");
                }
                else
                {
                    CosDictionary[PdfNames.Width] = new PdfCosNumber(value);
                }
            }
        }
        
        public double Height
        {
            // Mirrors Width: an absent entry or the /Auto name returns -1.
            get
            {
                double height = -1;
                var attr = CosDictionary[PdfNames.Height] as PdfCosNumber;
                if (attr != null)
                {
                    height = attr.Value;
                }
                return height;
            }
            set
            {
                // Negative input writes /Auto; 0 and above are stored unchanged as a number.
                if (value < 0)
                {
                    CosDictionary[PdfNames.Height] = new PdfCosName("/Auto");
                }
                else
                {
                    CosDictionary[PdfNames.Height] = new PdfCosNumber(value);
                }
            }
        }
        
        public PdfStandardLayoutBlockAlign BlockAlign
        {
            get
            {
                // Parsed with Before as the default; the setter writes "/" plus the member name.
                return PdfSyntaxHelper.ParseEnum<PdfStandardLayoutBlockAlign>(CosDictionary.GetKeyValueAsString(PdfNames.BlockAlign, ""), PdfStandardLayoutBlockAlign.Before);
            }
            set
            {
                CosDictionary[PdfNames.BlockAlign] = new PdfCosName("/" + value.ToString());
            }
        }
        
        public PdfStandardLayoutInlineAlign InlineAlign
        {
            get
            {
                // Parsed with Start as the default; the setter writes "/" plus the member name.
                return PdfSyntaxHelper.ParseEnum<PdfStandardLayoutInlineAlign>(CosDictionary.GetKeyValueAsString(PdfNames.InlineAlign, ""), PdfStandardLayoutInlineAlign.Start);
            }
            set
            {
                CosDictionary[PdfNames.InlineAlign] = new PdfCosName("/" + value.ToString());
            }
        }
        
        public PdfStandardLayoutBorderStyle TableCellBorderStyle
        {
            get
            {
                // Uses the table-cell border key, separate from BorderStyle, and falls back to
                // None.
                return PdfSyntaxHelper.ParseEnum<PdfStandardLayoutBorderStyle>(CosDictionary.GetKeyValueAsString(PdfNames.TBorderStyle, ""), PdfStandardLayoutBorderStyle.None);
            }
            set
            {
                CosDictionary[PdfNames.TBorderStyle] = new PdfCosName("/" + value.ToString());
            }
        }
        
        public double TableCellPadding
        {
            // Reads the table-cell padding key, separate from Padding; a missing or non-numeric
            // entry gives 0.
            get
            {
                double padding = 0;
                var paddingAttr = CosDictionary[PdfNames.TPadding] as PdfCosNumber;
                if (paddingAttr != null)
                {
                    padding = paddingAttr.Value;
                }
                return padding;
            }
            set
            {
                CosDictionary[PdfNames.TPadding] = new PdfCosNumber(value);
            }
        }
        
        public double BaselineShift
        {
            get
            {
                // A missing or non-numeric entry reads as 0.
                double baselineShift = 0;
                var baselineShiftAttr = CosDictionary[PdfNames.BaselineShift] as PdfCosNumber;
                if (baselineShiftAttr != null)
                {
                    baselineShift = baselineShiftAttr.Value;
                }
                return baselineShift;
            }
            set
            {
                CosDictionary[PdfNames.BaselineShift] = new PdfCosNumber(value);
            }
        }
        
        public double LineHeight
        {
            get
            {
                // -1 stands for any non-numeric state, so /Normal, /Auto and a missing entry all
                // read back as -1.
                double lineHeight = -1;
                var lineHeightAttr = CosDictionary[PdfNames.LineHeight] as PdfCosNumber;
                if (lineHeightAttr != null)
                {
                    lineHeight = lineHeightAttr.Value;
                }
                return lineHeight;
            }
            set
            {
                // The setter encodes names by range: -2 or below writes /Normal, above -2 up to 0
                // writes /Auto, positive values are stored as numbers; e.g. -3 gives /Normal, -1
                // and 0 give /Auto, 12 gives 12, and both names read back as -1.
                if (value <= -2)
                {
                    CosDictionary[PdfNames.LineHeight] = new PdfCosName("/Normal");
                }
                else if (value <= 0)
                {
                    CosDictionary[PdfNames.LineHeight] = new PdfCosName("/Auto");
                }
                else
                {
                    CosDictionary[PdfNames.LineHeight] = new PdfCosNumber(value);
                }
            }
        }
        
        public PdfStandardLayoutTextPosition TextPosition
        {
            get
            {
                // Preset to Normal so an absent entry or any unrecognised name returns Normal.
                PdfStandardLayoutTextPosition position = PdfStandardLayoutTextPosition.Normal;
                string posAttr = CosDictionary.GetKeyValueAsString(PdfNames.TextPosition, "");
                // Compares the full stored name including the slash; the short PDF names /Sub and
                // /Sup map to the longer enum names.
                switch (posAttr)
                {
                    case "/Sub":
                        position = PdfStandardLayoutTextPosition.Subscript;
                        break;
                    case "/Sup":
                        position = PdfStandardLayoutTextPosition.Superscript;
                        break;
                    case "/Normal":
                        position = PdfStandardLayoutTextPosition.Normal;
                        break;
                }
                return position;
            }
            set
            {
                // Preset to /Normal so an enum value outside the three cases still writes a valid
                // name.
                string intValue = "/Normal";
                switch (value)
                {
                    case PdfStandardLayoutTextPosition.Normal:
                        intValue = "/Normal";
                        break;
                    case PdfStandardLayoutTextPosition.Subscript:
                        intValue = "/Sub";
                        break;
                    case PdfStandardLayoutTextPosition.Superscript:
                        intValue = "/Sup";
                        break;
                }
                CosDictionary[PdfNames.TextPosition] = new PdfCosName(intValue);
            }
        }
        
        public PdfRgbColor TextDecorationColor
        {
            // Same three-component decoding and rounding as BackgroundColor; other array lengths
            // give null.
            get
            {
                PdfRgbColor color = null;
                var colorAttr = (CosDictionary[PdfNames.TextDecorationColor] as PdfCosArray);
                if (colorAttr != null)
                {
                    if (colorAttr.Length == 3)
                    {
                        double[] joinedColor = colorAttr.GetDoubleArray();
                        color = new PdfRgbColor((byte)(255 * joinedColor[0] + 0.5), (byte)(255 * joinedColor[1] + 0.5), (byte)(255 * joinedColor[2] + 0.5));
                    }
                }
                return color;
            }
            set
            {
                // Null is stored as null; otherwise the color's Components are written as a number
                // array.
                CosDictionary[PdfNames.TextDecorationColor] = value == null ? null : new PdfCosArray(value.Components);
            }
        }
        
        public double TextDecorationThickness
        {
            get
            {
                // A missing or non-numeric entry reads as 0.
                double textDecorationThickness = 0;
                var attr = CosDictionary[PdfNames.TextDecorationThickness] as PdfCosNumber;
                if (attr != null)
                {
                    textDecorationThickness = attr.Value;
                }
                return textDecorationThickness;
            }
            set
            {
                // Negative thicknesses are clamped to 0 before storing, so this entry never
                // receives a negative number through this setter.
                if (value < 0)
                {
                    value = 0;
                }
                CosDictionary[PdfNames.TextDecorationThickness] = new PdfCosNumber(value);
            }
        }
        
        public PdfStandardLayoutTextDecorationType TextDecorationType
        {
            get
            {
                // Parsed with None as the default; the setter writes "/" plus the member name.
                return PdfSyntaxHelper.ParseEnum<PdfStandardLayoutTextDecorationType>(CosDictionary.GetKeyValueAsString(PdfNames.TextDecorationType, ""), PdfStandardLayoutTextDecorationType.None);
            }
            set
            {
                CosDictionary[PdfNames.TextDecorationType] = new PdfCosName("/" + value.ToString());
            }
        }
        
        public PdfStandardLayoutRubyAlign RubyAlign
        {
            get
            {
                // Parsed with Distribute as the default; the setter writes "/" plus the member
                // name.
                return PdfSyntaxHelper.ParseEnum<PdfStandardLayoutRubyAlign>(CosDictionary.GetKeyValueAsString(PdfNames.RubyAlign, ""), PdfStandardLayoutRubyAlign.Distribute);
            }
            set
            {
                CosDictionary[PdfNames.RubyAlign] = new PdfCosName("/" + value.ToString());
            }
        }
        
        public PdfStandardLayoutRubyPosition RubyPosition
        {
            get
            {
                // Parsed with Before as the default; the setter writes "/" plus the member name.
                return PdfSyntaxHelper.ParseEnum<PdfStandardLayoutRubyPosition>(CosDictionary.GetKeyValueAsString(PdfNames.RubyPosition, ""), PdfStandardLayoutRubyPosition.Before);
            }
            set
            {
                CosDictionary[PdfNames.RubyPosition] = new PdfCosName("/" + value.ToString());
            }
        }
        /// <summary>
        /// Angle in whole degrees; -1 stands for /Auto or an absent entry.
        /// </summary>
        public int GlyphOrientationVertical
        {
            get
            {
                int v = -1;
                var attr = CosDictionary[PdfNames.GlyphOrientationVertical] as PdfCosNumber;
                if (attr != null)
                {
                    // The stored number is truncated toward zero by the int cast, e.g. 89.7
                    // becomes 89.
                    v = (int)attr.Value;
                }
                return v;
            }
            set
            {
                // Negative input writes /Auto, which the getter returns as -1.
                if (value < 0)
                {
                    CosDictionary[PdfNames.GlyphOrientationVertical] = new PdfCosName("/Auto");
                }
                else
                {
                    CosDictionary[PdfNames.GlyphOrientationVertical] = new PdfCosNumber(value);
                }
            }
        }
        public int ColumnCount
        {
            get
            {
                // Defaults to 1 when the entry is missing or not a number.
                int v = 1;
                var attr = CosDictionary[PdfNames.ColumnCount] as PdfCosNumber;
                if (attr != null)
                {
                    v = (int)attr.Value;
                }
                return v;
            }
            set
            {
                // Counts below 1 store null instead of a number; since only a number is read back,
                // the getter then reports 1.
                CosDictionary[PdfNames.ColumnCount] = value < 1 ? null : new PdfCosNumber(value);
            }
        }
        public double ColumnGap
        {
            get
            {
                // Defaults to 1, not 0, when the entry is missing or not a number.
                double v = 1;
                var attr = CosDictionary[PdfNames.ColumnGap] as PdfCosNumber;
                if (attr != null)
                {
                    v = attr.Value;
                }
                return v;
            }
            set
            {
                CosDictionary[PdfNames.ColumnGap] = new PdfCosNumber(value);
            }
        }
        public double[] ColumnWidths
        {
            get
            {
                // The entry may hold a single number or an array; a single number is returned as a
                // one-element array, an array as its doubles, and anything else as null.
                double[] v = null;
                var attr = CosDictionary[PdfNames.ColumnWidths] as PdfCosNumber;
                if (attr != null)
                {
                    v = new double[1] { attr.Value };
                }
                else
                {
                    var colonWidthAttr = CosDictionary[PdfNames.ColumnWidths] as PdfCosArray;
                    if (colonWidthAttr != null)
                    {
                        v = colonWidthAttr.GetDoubleArray();
                    }
                }
                return v;
            }
            set
            {
                // The setter picks the shortest form: null or empty stores null, one width stores
                // a plain number, two or more store an array; e.g. {72} is written as 72 and reads
                // back as {72}.
                if ((value == null) || (value.Length == 0))
                {
                    CosDictionary[PdfNames.ColumnWidths] = null;
                }
                else if (value.Length == 1)
                {
                    CosDictionary[PdfNames.ColumnWidths] = new PdfCosNumber(value[0]);
                }
                else
                {
                    CosDictionary[PdfNames.ColumnWidths] = new PdfCosArray(value);
                }
            }
        }

    }
}
