/*
 * HandleOperator is the hook the base content parser calls once per operator, with the operator
 * type, its numeric operands and its other operands. It asks CreateOperator for a typed object
 * only when the base parser's IsValidOperator accepts the operands. SourceText rereads the
 * operator's bytes from the parser's own stream and puts the stream position back, so the base
 * parser continues unaffected. Every operator therefore reaches the transform exactly once and in
 * stream order, either typed or raw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Transforms;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Parses a content stream for a page transform: each operator is turned into its operator
    /// object and handed to the transform, which writes what it keeps. Operators that have no
    /// class of their own are passed on with their source text unchanged.
    /// </summary>
    internal class PageTransformContentParser : PdfContentParser
    {
        private readonly PdfPageTransform transform;

        internal PageTransformContentParser(PdfContentStreamContainer container, PdfPageTransform transform, byte[] workBuffer)
            : base(container, workBuffer)
        {
            this.transform = transform;
        }

        /// <summary>
        /// A null from CreateOperator, whether for an unknown type or a missing name or object
        /// operand, falls through to the raw-text wrapper, so no operator is dropped.
        /// </summary>
        public override void HandleOperator(PdfContentStreamOperatorType op, double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            PdfContentStreamOperator contentOperator = null;
            if (IsValidOperator(op, doubleOperands, objectOperands))
            {
                contentOperator = CreateOperator(op, doubleOperands, objectOperands);
            }
            if (contentOperator == null)
            {
                contentOperator = new SourceOperator(op, SourceText());
            }
            transform.ProcessOperator(contentOperator);
        }

        /// <summary>
        /// Numeric operands arrive with their count in d[0] and the values from d[1] on, which is
        /// why every index below starts at 1. Example: "1 0 0 1 50 50 cm" gives d = [6, 1, 0, 0, 1,
        /// 50, 50]. Other operands come in o, and name is the first of them when it is a name.
        /// </summary>
        private PdfContentStreamOperator CreateOperator(PdfContentStreamOperatorType op, double[] d, List<PdfCosObject> o)
        {
            PdfCosName name = o.Count > 0 ? o[0] as PdfCosName : null;
            switch (op)
            {
                case PdfContentStreamOperatorType.CCurveTo: return new PdfCCurveToOperator(d[1], d[2], d[3], d[4], d[5], d[6]);
                case PdfContentStreamOperatorType.ConcatenateMatrix: return new PdfConcatenateMatrixOperator(d[1], d[2], d[3], d[4], d[5], d[6]);
                case PdfContentStreamOperatorType.LineTo: return new PdfLineToOperator(d[1], d[2]);
                case PdfContentStreamOperatorType.MoveTo: return new PdfMoveToOperator(d[1], d[2]);
                case PdfContentStreamOperatorType.MoveTextPosition: return new PdfMoveTextPositionOperator(d[1], d[2]);
                case PdfContentStreamOperatorType.MoveTextPositionSetLeading: return new PdfMoveTextPositionSetLeadingOperator(d[1], d[2]);
                case PdfContentStreamOperatorType.Rectangle: return new PdfRectangleOperator(d[1], d[2], d[3], d[4]);
                case PdfContentStreamOperatorType.SetCharacterSpacing: return new PdfSetCharacterSpacingOperator(d[1]);
                case PdfContentStreamOperatorType.SetCmykFill: return new PdfSetCmykFillOperator(d[1], d[2], d[3], d[4]);
                case PdfContentStreamOperatorType.SetCmykStroke: return new PdfSetCmykStrokeOperator(d[1], d[2], d[3], d[4]);
                case PdfContentStreamOperatorType.SetRgbFill: return new PdfSetRgbFillOperator(d[1], d[2], d[3]);
                case PdfContentStreamOperatorType.SetRgbStroke: return new PdfSetRgbStrokeOperator(d[1], d[2], d[3]);
                case PdfContentStreamOperatorType.SetGrayFill: return new PdfSetGrayFillOperator(d[1]);
                case PdfContentStreamOperatorType.SetGrayStroke: return new PdfSetGrayStrokeOperator(d[1]);
                case PdfContentStreamOperatorType.SetFlatnessTolerance: return new PdfSetFlatnessToleranceOperator(d[1]);
                case PdfContentStreamOperatorType.SetLineWidth: return new PdfSetLineWidthOperator(d[1]);
                case PdfContentStreamOperatorType.SetMiterLimit: return new PdfSetMiterLimitOperator(d[1]);
                // Line cap and line join are cast through int, so a fractional operand such as 1.7
                // becomes 1 before the enum conversion.
                case PdfContentStreamOperatorType.SetLineCap: return new PdfSetLineCapOperator((PdfLineCap)(int)d[1]);
                case PdfContentStreamOperatorType.SetLineJoin: return new PdfSetLineJoinOperator((PdfLineJoin)(int)d[1]);
                case PdfContentStreamOperatorType.SetTextHorizontalScaling: return new PdfSetTextHorizontalScalingOperator(d[1]);
                case PdfContentStreamOperatorType.SetTextLeading: return new PdfSetTextLeadingOperator(d[1]);
                case PdfContentStreamOperatorType.SetTextMatrix: return new PdfSetTextMatrixOperator(d[1], d[2], d[3], d[4], d[5], d[6]);
                // Color operators take any number of components, so Numbers copies out as many
                // values as d[0] says.
                case PdfContentStreamOperatorType.SetFillColor: return new PdfSetFillColorOperator(Numbers(d));
                case PdfContentStreamOperatorType.SetStrokeColor: return new PdfSetStrokeColorOperator(Numbers(d));
                case PdfContentStreamOperatorType.SetFillColorN: return new PdfSetFillColorNOperator(Numbers(d), name);
                case PdfContentStreamOperatorType.SetStrokeColorN: return new PdfSetStrokeColorNOperator(Numbers(d), name);
                // Name-driven operators return null when the first object operand is not a name,
                // which sends them to the raw-text path.
                case PdfContentStreamOperatorType.SetFillColorSpace: return name != null ? new PdfSetFillColorSpaceOperator(name) : null;
                case PdfContentStreamOperatorType.SetStrokeColorSpace: return name != null ? new PdfSetStrokeColorSpaceOperator(name) : null;
                case PdfContentStreamOperatorType.SetGraphicsState: return name != null ? new PdfSetGraphicsStateOperator(name) : null;
                case PdfContentStreamOperatorType.SetRenderingIntent: return name != null ? new PdfSetRenderingIntentOperator(name) : null;
                case PdfContentStreamOperatorType.SetShading: return name != null ? new PdfSetShadingOperator(name) : null;
                // Tf needs its name and at least one numeric operand for the size.
                case PdfContentStreamOperatorType.SetTextFontAndSize: return name != null && d[0] >= 1 ? new PdfSetTextFontAndSizeOperator(name, d[1]) : null;
                case PdfContentStreamOperatorType.BeginMarkedContent: return name != null ? new PdfBeginMarkedContentOperator(name) : null;
                case PdfContentStreamOperatorType.DefineMarkedContent: return name != null ? new PdfDefineMarkedContentOperator(name) : null;
                // The property-list forms also need a second object operand, which is passed on as
                // it is.
                case PdfContentStreamOperatorType.BeginMarkedContentPropertyList: return name != null && o.Count > 1 ? new PdfBeginMarkedContentPropertyListOperator(name, o[1]) : null;
                case PdfContentStreamOperatorType.DefineMarkedContentPropertyList: return name != null && o.Count > 1 ? new PdfDefineMarkedContentPropertyListOperator(name, o[1]) : null;
                case PdfContentStreamOperatorType.SetLineDashPattern:
                    {
                        PdfCosArray dashes = o.Count > 0 ? o[0] as PdfCosArray : null;
                        // The dash array comes from the first object operand and the phase from
                        // the first number.
                        return dashes != null && d[0] >= 1 ? new PdfSetLineDashPatternOperator(dashes.GetNumberArray(), d[1]) : null;
                    }
                case PdfContentStreamOperatorType.DisplayXObject:
                    {
                        // Forms and images are told apart by the XObject's subtype.
                        PdfContentStreamContainer container = context as PdfContentStreamContainer;
                        // The XObject is looked up by name in the resources of the container being
                        // parsed. Only a stream whose subtype is /Form selects the form operator.
                        PdfCosStream xObject = name != null && container != null ? PdfContentStreamContainer.FindResource(container.ContentStreamContainer, PdfNames.XObject, name) as PdfCosStream : null;
                        if (xObject != null && xObject.GetKeyValueAsString(PdfNames.Subtype, "") == "/Form")
                        {
                            return new PdfDisplayFormXObjectOperator(name);
                        }
                        // A named XObject with another subtype, or one not found at all, is
                        // treated as an image.
                        return name != null ? new PdfDisplayImageXObjectOperator(name) : null;
                    }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Example: d = [3, 0.1, 0.2, 0.3] gives [0.1, 0.2, 0.3].
        /// </summary>
        private static double[] Numbers(double[] d)
        {
            double[] numbers = new double[(int)d[0]];
            Array.Copy(d, 1, numbers, 0, numbers.Length);
            return numbers;
        }

        /// <summary>
        /// The bytes of the current operator and its operands as they stand in the stream.
        /// </summary>
        private byte[] SourceText()
        {
            Stream stream = cosReader.Stream;
            long position = stream.Position;
            long start = operatorStartIndex;
            // The span runs to whichever is later, the recorded operator end or where the reader
            // now stands, so bytes the parser has already consumed are included.
            long end = Math.Max(operatorEndIndex, position);
            byte[] text = new byte[end - start];
            stream.Position = start;
            int total = 0;
            // Reads are repeated until the span is filled; if the stream ends early, the rest of
            // the array stays zero.
            while (total < text.Length)
            {
                int read = stream.Read(text, total, text.Length - total);
                if (read <= 0)
                {
                    break;
                }
                total += read;
            }
            // Restoring the position lets the base parser go on from the next operator.
            stream.Position = position;
            return text;
        }

        /// <summary>
        /// An operator written back as the text it was read from.
        /// </summary>
        private class SourceOperator : PdfContentStreamOperator
        {
            private readonly byte[] text;

            /// <summary>
            /// The operator type is kept, so the transform can still tell which operator this is.
            /// </summary>
            internal SourceOperator(PdfContentStreamOperatorType type, byte[] text)
                : base(type)
            {
                this.text = text;
            }

            internal override void Write(Stream stream)
            {
                // Writes the bytes exactly as read, operands included.
                stream.Write(text, 0, text.Length);
            }
        }
    }
}
