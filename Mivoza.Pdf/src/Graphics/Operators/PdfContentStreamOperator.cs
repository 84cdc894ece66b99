/*
 * Base for every content stream operator: it holds the operator's type and the container it
 * belongs to, and turns a type into its textual code through one static table. Each subclass here
 * stores its operands, writes them to the stream and then calls the base Write, so the operands
 * come before the code, as in "10 20 m". The static helpers work in the other direction for
 * parsing: they pack the characters of a code into an integer and cast it to the operator type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents a PDF content stream operator.
    /// </summary>
    public class PdfContentStreamOperator
    {
        #region Private Static Fields
            
        /// <summary>
        /// Shared by all instances and filled only by the static constructor; the code here only
        /// reads it afterwards. Keys are operator types, so two types can map to codes that differ
        /// only in case, such as FillNonZero and FillNonZero2.
        /// </summary>
        private static Dictionary<PdfContentStreamOperatorType, String> operatorCodes = new Dictionary<PdfContentStreamOperatorType, String>();

        #endregion

        #region Private Fields
            
        /// <summary>
        /// Null until it is set from inside the assembly, because the setter is internal; the form
        /// XObject lookup reads it, so it has to be set before that lookup runs.
        /// </summary>
        private PdfContentStreamContainer context;
        /// <summary>
        /// Decides which code Write emits and OpCode returns; the public Type setter can change it
        /// after construction, so a subclass instance can be written with another type's code after
        /// its own operands.
        /// </summary>
        private PdfContentStreamOperatorType operatorType;

        #endregion

        #region Constructors

        /// <summary>
        /// Create new instance of the PdfContentStreamOperator class.
        /// </summary>
        /// <param name="type">Operator type.</param>
        public 
        PdfContentStreamOperator(PdfContentStreamOperatorType type)
        {
            // The type decides the code written by Write; subclasses pass their own type
            // here.
            operatorType = type;
        }

        /// <summary>
        /// Every operator type that can be written or looked up needs an entry here; a missing one
        /// makes OpCode and Write throw KeyNotFoundException.
        /// </summary>
        static 
        PdfContentStreamOperator()
        {
            // Codes are case-sensitive: "b" and "B" are separate entries, and their packed values
            // differ as well (98 against 66).
            operatorCodes[PdfContentStreamOperatorType.CloseFillNonZeroStroke] = "b";
            operatorCodes[PdfContentStreamOperatorType.FillNonZeroStroke] = "B";
            operatorCodes[PdfContentStreamOperatorType.CloseFillEvenOddStroke] = "b*";
            operatorCodes[PdfContentStreamOperatorType.FillEvenOddStroke] = "B*";
            operatorCodes[PdfContentStreamOperatorType.BeginMarkedContentPropertyList] = "BDC";
            operatorCodes[PdfContentStreamOperatorType.BeginImage] = "BI";
            operatorCodes[PdfContentStreamOperatorType.BeginMarkedContent] = "BMC";
            operatorCodes[PdfContentStreamOperatorType.BeginText] = "BT";
            operatorCodes[PdfContentStreamOperatorType.BeginCompatibilitySection] = "BX";
            operatorCodes[PdfContentStreamOperatorType.CCurveTo] = "c";
            operatorCodes[PdfContentStreamOperatorType.ConcatenateMatrix] = "cm";
            operatorCodes[PdfContentStreamOperatorType.SetFillColorSpace] = "cs";
            operatorCodes[PdfContentStreamOperatorType.SetStrokeColorSpace] = "CS";
            operatorCodes[PdfContentStreamOperatorType.SetLineDashPattern] = "d";
            operatorCodes[PdfContentStreamOperatorType.SetType3GlyphWidth] = "d0";
            operatorCodes[PdfContentStreamOperatorType.SetType3GlyphWidthAndBoundingBox] = "d1";
            operatorCodes[PdfContentStreamOperatorType.DisplayXObject] = "Do";
            operatorCodes[PdfContentStreamOperatorType.DefineMarkedContentPropertyList] = "DP";
            operatorCodes[PdfContentStreamOperatorType.EndImage] = "EI";
            operatorCodes[PdfContentStreamOperatorType.EndMarkedContent] = "EMC";
            operatorCodes[PdfContentStreamOperatorType.EndText] = "ET";
            operatorCodes[PdfContentStreamOperatorType.EndCompatibilitySection] = "EX";
            operatorCodes[PdfContentStreamOperatorType.FillNonZero] = "f";
            operatorCodes[PdfContentStreamOperatorType.FillNonZero2] = "F";
            operatorCodes[PdfContentStreamOperatorType.FillOddEven] = "f*";
            operatorCodes[PdfContentStreamOperatorType.SetGrayFill] = "g";
            operatorCodes[PdfContentStreamOperatorType.SetGrayStroke] = "G";
            operatorCodes[PdfContentStreamOperatorType.SetGraphicsState] = "gs";
            operatorCodes[PdfContentStreamOperatorType.CloseSubpath] = "h";
            operatorCodes[PdfContentStreamOperatorType.SetFlatnessTolerance] = "i";
            operatorCodes[PdfContentStreamOperatorType.BeginImageData] = "ID";
            operatorCodes[PdfContentStreamOperatorType.SetLineJoin] = "j";
            operatorCodes[PdfContentStreamOperatorType.SetLineCap] = "J";
            operatorCodes[PdfContentStreamOperatorType.SetCmykFill] = "k";
            operatorCodes[PdfContentStreamOperatorType.SetCmykStroke] = "K";
            operatorCodes[PdfContentStreamOperatorType.LineTo] = "l";
            operatorCodes[PdfContentStreamOperatorType.MoveTo] = "m";
            operatorCodes[PdfContentStreamOperatorType.SetMiterLimit] = "M";
            operatorCodes[PdfContentStreamOperatorType.DefineMarkedContent] = "MP";
            operatorCodes[PdfContentStreamOperatorType.EndPath] = "n";
            operatorCodes[PdfContentStreamOperatorType.SaveGraphicsState] = "q";
            operatorCodes[PdfContentStreamOperatorType.RestoreGraphicsState] = "Q";
            operatorCodes[PdfContentStreamOperatorType.Rectangle] = "re";
            operatorCodes[PdfContentStreamOperatorType.SetRgbFill] = "rg";
            operatorCodes[PdfContentStreamOperatorType.SetRgbStroke] = "RG";
            operatorCodes[PdfContentStreamOperatorType.SetRenderingIntent] = "ri";
            operatorCodes[PdfContentStreamOperatorType.CloseStroke] = "s";
            operatorCodes[PdfContentStreamOperatorType.Stroke] = "S";
            operatorCodes[PdfContentStreamOperatorType.SetFillColor] = "sc";
            operatorCodes[PdfContentStreamOperatorType.SetStrokeColor] = "SC";
            operatorCodes[PdfContentStreamOperatorType.SetFillColorN] = "scn";
            operatorCodes[PdfContentStreamOperatorType.SetStrokeColorN] = "SCN";
            operatorCodes[PdfContentStreamOperatorType.SetShading] = "sh";
            operatorCodes[PdfContentStreamOperatorType.MoveStartNextTextLine] = "T*";
            operatorCodes[PdfContentStreamOperatorType.SetCharacterSpacing] = "Tc";
            operatorCodes[PdfContentStreamOperatorType.MoveTextPosition] = "Td";
            operatorCodes[PdfContentStreamOperatorType.MoveTextPositionSetLeading] = "TD";
            operatorCodes[PdfContentStreamOperatorType.SetTextFontAndSize] = "Tf";
            operatorCodes[PdfContentStreamOperatorType.ShowText] = "Tj";
            operatorCodes[PdfContentStreamOperatorType.ShowText2] = "TJ";
            operatorCodes[PdfContentStreamOperatorType.SetTextLeading] = "TL";
            operatorCodes[PdfContentStreamOperatorType.SetTextMatrix] = "Tm";
            operatorCodes[PdfContentStreamOperatorType.SetTextRendering] = "Tr";
            operatorCodes[PdfContentStreamOperatorType.SetTextRise] = "Ts";
            operatorCodes[PdfContentStreamOperatorType.SetWordSpacing] = "Tw";
            operatorCodes[PdfContentStreamOperatorType.SetTextHorizontalScaling] = "Tz";
            operatorCodes[PdfContentStreamOperatorType.VCurveTo] = "v";
            operatorCodes[PdfContentStreamOperatorType.SetLineWidth] = "w";
            operatorCodes[PdfContentStreamOperatorType.SetClipNonZero] = "W";
            operatorCodes[PdfContentStreamOperatorType.SetClipEvenOdd] = "W*";
            operatorCodes[PdfContentStreamOperatorType.YCurveTo] = "y";
            // The last two codes are a single quote and a double quote; the double quote needs
            // escaping in the C# literal.
            operatorCodes[PdfContentStreamOperatorType.ShowText3] = "'";
            operatorCodes[PdfContentStreamOperatorType.ShowText4] = "\"";
        }
        #endregion

        #region Public Properties
            
        /// <summary>
        /// Gets or sets a content stream that this operator belongs to.
        /// </summary>
        public PdfContentStreamContainer
        Context
        {
            get { return context; }
            internal set { context = value; }
        }

        /// <summary>
        /// Gets or sets the operator type.
        /// </summary>
        public PdfContentStreamOperatorType
        Type
        {
            get { return operatorType; }
            set { operatorType = value; }
        }

        /// <summary>
        /// Gets the PDF operator code.
        /// </summary>
        public string
        OpCode
        {
            // Looks up the table with the current type on every read, so it follows any change
            // made through Type.
            get { return operatorCodes[operatorType]; }
        }

        #endregion
        
        #region Internal Methods
            
        /// <summary>
        /// Returns the PDF syntax presentation of the current content stream operator.
        /// </summary>
        /// <param name="stream">The stream where PDF syntax presentation of the operator will be saved.</param>
        internal 
        virtual 
        void
        Write(Stream stream)
        {
            // Writes only the bare code; the overrides that write a tag or name put the separating
            // space after it themselves.
            PdfTokenWriter.WriteText(stream, operatorCodes[operatorType]);
        }
            
        /// <summary>
        /// Packs the code as a base-256 number, with the last character as the lowest digit. For
        /// "cm", 'm' (109) counts once and 'c' (99) counts 256 times, which gives 25453. An empty
        /// code gives 0, and a null code throws at code.Length. Codes of up to four characters fit
        /// in an Int32, and every code in the table has at most three.
        /// </summary>
        internal 
        static 
        PdfContentStreamOperatorType
        GetOperatorType(String code)
        {
            Int32 result = 0;
            Int32 multiplier = 1;
            for (Int32 i = code.Length - 1; i >= 0; i--)
            {
                result += code[i] * multiplier;
                multiplier *= 256;
            }
            
            // The cast does not check for a defined member, so an unknown code yields a value with
            // no table entry, and OpCode or Write on such a value would throw.
            return (PdfContentStreamOperatorType)result;
        }

        /// <summary>
        /// Static counterpart of OpCode for when only a type is at hand, using the same table
        /// lookup.
        /// </summary>
        internal 
        static 
        String
        GetOpCode(PdfContentStreamOperatorType type)
        {
            return operatorCodes[type];
        }

        /// <summary>
        /// Same packing as GetOperatorType, but reads the first bufferLength bytes of a raw buffer, so
        /// text parsed from a stream and a code string give the same value.
        /// </summary>
        internal 
        static 
        PdfContentStreamOperatorType
        GetOperatorTypeFromBytes(Byte[] previousBuffer, Int32 bufferLength)
        {
            // Only the first bufferLength bytes are read, so the buffer can be longer than the
            // code. A length larger than the array throws IndexOutOfRangeException, and zero gives
            // 0. For the bytes 'B','T' with length 2: 66·256 + 84 = 16980.
            Int32 result = 0;
            Int32 multiplier = 1;
            for (Int32 i = bufferLength - 1; i >= 0; i--)
            {
                result += previousBuffer[i] * multiplier;
                multiplier *= 256;
            }

            return (PdfContentStreamOperatorType)result;
        }

        #endregion
    }
}
