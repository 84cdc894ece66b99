/*
 * Extends text extraction with the colour and line-style operators. It records colour spaces,
 * colours, the transform matrix and line width, cap and join in the current graphics state, then
 * turns that state into a brush and pen on each extracted text fragment. Operators handled here do
 * not reach the base parser; all others are forwarded to it.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Graphics.Text;

namespace Mivoza.Pdf.NetStandard;

internal class ColorTextContentParser : TextContentParser
{
  public ColorTextContentParser(byte[] content)
    : base(content)
  {
  }

  internal ColorTextContentParser(
    PdfContentStreamContainer content,
    PdfGraphicsState parentState,
    int markedContentId,
    byte[] buffer)
    : base(content, parentState, markedContentId, buffer)
  {
  }

  /// <summary>
  /// Invalid operator/operand combinations are dropped before dispatch, so the handlers can index
  /// operands without checks.
  /// </summary>
  public override void HandleOperator(
    PdfContentStreamOperatorType op,
    double[] doubleOperands,
    List<PdfCosObject> objectOperands)
  {
    if (!IsValidOperator(op, doubleOperands, objectOperands))
      return;
    // The context is assumed to be a TextExtractionContext; any other type makes this null and the
    // colour-space branches fail on Resources.
    TextExtractionContext context = this.context as TextExtractionContext;
    // Handlers receive the top of the graphics-state stack, the state in force for this operator.
    PdfGraphicsState pdfGraphicsState = graphicsState.Peek();
    // The colour-space operand must be a name looked up in the context's Resources; a non-name
    // operand arrives as null.
    if (op == PdfContentStreamOperatorType.SetStrokeColorSpace)
      HandleSetStrokeColorSpace(pdfGraphicsState, context.Resources, objectOperands[0] as PdfCosName);
    else if (op == PdfContentStreamOperatorType.SetFillColorSpace)
      HandleSetFillColorSpace(pdfGraphicsState, context.Resources, objectOperands[0] as PdfCosName);
    else if (op == PdfContentStreamOperatorType.SetStrokeColor || op == PdfContentStreamOperatorType.SetStrokeColorN)
      HandleSetStrokeColor(pdfGraphicsState, doubleOperands);
    else if (op == PdfContentStreamOperatorType.SetFillColor || op == PdfContentStreamOperatorType.SetFillColorN)
      HandleSetFillColor(pdfGraphicsState, doubleOperands);
    else if (op == PdfContentStreamOperatorType.SetRgbStroke)
      HandleSetRgbStroke(pdfGraphicsState, doubleOperands);
    else if (op == PdfContentStreamOperatorType.SetRgbFill)
      HandleSetRgbFill(pdfGraphicsState, doubleOperands);
    else if (op == PdfContentStreamOperatorType.SetCmykStroke)
      HandleSetCmykStroke(pdfGraphicsState, doubleOperands);
    else if (op == PdfContentStreamOperatorType.SetCmykFill)
      HandleSetCmykFill(pdfGraphicsState, doubleOperands);
    else if (op == PdfContentStreamOperatorType.SetGrayStroke)
      HandleSetGrayStroke(pdfGraphicsState, doubleOperands);
    else if (op == PdfContentStreamOperatorType.SetGrayFill)
      HandleSetGrayFill(pdfGraphicsState, doubleOperands);
    else if (op == PdfContentStreamOperatorType.ConcatenateMatrix)
      HandleConcatenateMatrix(pdfGraphicsState, doubleOperands);
    else if (op == PdfContentStreamOperatorType.SetLineWidth)
      HandleSetLineWidth(pdfGraphicsState, doubleOperands);
    else if (op == PdfContentStreamOperatorType.SetLineCap)
      HandleSetLineCap(pdfGraphicsState, doubleOperands);
    else if (op == PdfContentStreamOperatorType.SetLineJoin)
      HandleSetLineJoin(pdfGraphicsState, doubleOperands);
    else
      base.HandleOperator(op, doubleOperands, objectOperands);
  }

  /// <summary>
  /// Sets the fragment's brush for fill modes and its pen for stroke modes; FillStroke modes get
  /// both. Modes with neither, or a state missing its colour space or colour, leave the fragment's
  /// existing brush and pen unchanged.
  /// </summary>
  protected override void ApplyFragmentStyle(
    PdfTextFragment fragment,
    PdfGraphicsState state)
  {
    if ((state.TextRenderingMode == PdfTextRenderingMode.FillText || state.TextRenderingMode == PdfTextRenderingMode.FillAndClipText || (state.TextRenderingMode == PdfTextRenderingMode.FillStrokeText || state.TextRenderingMode == PdfTextRenderingMode.FillStrokeAndClipText)) && state.FillColorSpace != null && state.FillColor != null)
    {
      // Pattern colour spaces produce a pattern brush from the colour cast with as; other spaces
      // produce a plain brush.
      if (state.FillColorSpace.Type == PdfColorSpaceType.Pattern)
        fragment.Brush = new PdfPatternBrush(state.FillColorSpace.CreateColor(state.FillColor) as PdfPatternColor);
      else
        fragment.Brush = new PdfBrush(state.FillColorSpace.CreateColor(state.FillColor));
    }
    if ((state.TextRenderingMode == PdfTextRenderingMode.StrokeText || state.TextRenderingMode == PdfTextRenderingMode.StrokeAndClipText || (state.TextRenderingMode == PdfTextRenderingMode.FillStrokeText || state.TextRenderingMode == PdfTextRenderingMode.FillStrokeAndClipText)) && state.StrokeColorSpace != null && state.StrokeColor != null)
    {
      if (state.StrokeColorSpace.Type == PdfColorSpaceType.Pattern)
        fragment.Pen = new PdfPatternPen(state.StrokeColorSpace.CreateColor(state.StrokeColor) as PdfPatternColor, state.LineWidth);
      else
        fragment.Pen = new PdfPen(state.StrokeColorSpace.CreateColor(state.StrokeColor), state.LineWidth);
      // Cap and join are copied after either pen type is built, so both branches carry the current
      // line style.
      fragment.Pen.LineCap = state.LineCap;
      fragment.Pen.LineJoin = state.LineJoin;
    }
  }
}
