/*
 * Interprets one font's Type 1 glyph programs and builds a GraphicPath scaled to glyph space.
 * GetOutline resets the per-glyph state and calls Execute. Execute walks the bytes, pushing
 * decoded numbers onto an operand stack and handing each operator code to a method that pops its
 * operands and adds moves, lines or curves. Subroutine calls and accent composition re-enter
 * Execute with the same stacks, path and active-subroutine set. A second stack carries values from
 * CallOtherSubr back to the program, and flex sequences are gathered in flexPoints by the moveto
 * handlers and drawn by CallOtherSubr.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Fonts;
using Mivoza.Pdf.Rendering.Core;
using GlyphDefinitionType = Mivoza.Pdf.Rendering.Core.Fonts.GlyphDefinition;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Runs a glyph outline program from the Type1FontProgram against an operand stack and builds a path;
    /// one instance keeps state across nested subroutine and accent calls.
    /// </summary>
    class Type1CharStringInterpreter
  {
    /// <summary>
    /// Indices of the subroutines currently running on the call chain, stored as both key and
    /// value. CallSubr returns at once for any index already present, so a subroutine that reaches
    /// itself directly or indirectly cannot recurse without end.
    /// </summary>
    Dictionary<int, int> activeSubrs;
    /// <summary>
    /// Nesting depth of accent composition; Seac refuses to go deeper than seven levels.
    /// </summary>
    int accentDepth = 0;
    byte[] outputMap;

    Type1FontProgram font;
    /// <summary>
    /// Sixty-four numbered slots, written by Put and read by Get. Both ignore an index outside 0 to
    /// 63.
    /// </summary>
    double[] storage;

    /// <summary>
    /// Set by other-subroutine 1 and cleared by other-subroutine 0. While it is set, RMoveTo,
    /// HMoveTo and VMoveTo store their offsets in flexPoints instead of moving the path.
    /// </summary>
    bool inFlex = false;
    /// <summary>
    /// Holds the seven flex points; CallOtherSubr draws them only once all seven slots have been
    /// filled.
    /// </summary>
    PdfPoint[] flexPoints;
    /// <summary>
    /// The flexPoints slot the next flex moveto fills. Other-subroutine 2 advances it, so seven
    /// moveto-and-advance pairs leave it at 7, the value CallOtherSubr checks before drawing.
    /// </summary>
    int flexIndex = 0;


    internal Type1CharStringInterpreter(Type1FontProgram fontProgram)
    {

      font = fontProgram;
      outputMap = new byte[32];
      storage = new double[64];
      flexPoints = new PdfPoint[7];
      this.activeSubrs = new Dictionary<int,int>();

    }

    /// <summary>
    /// Builds the outline for one character code while reusing this instance. The subroutine,
    /// accent and flex state is reset first, so nothing carries over from the previous glyph.
    /// </summary>
    internal GlyphDefinitionType GetOutline(int charCode)
    {
			
      GlyphDefinitionType glyphDefinitionType = new GlyphDefinitionType();
      // Only single-byte codes have programs; 256 and above return a definition with no paths.
      if (charCode >= 256)
        return glyphDefinitionType;
      byte[] buffer = font.CharStringForCode(charCode);
      // A code without a program also returns a definition with no paths.
      if (buffer != null)
      {
        this.activeSubrs.Clear();
        accentDepth = 0;
        inFlex = false;
        flexIndex = 0;
        // The path begins with an item at (0,0). Hsbw or Sbw later set its move offset from the
        // side bearing.
        var cmd = new GraphicPathItem() { ItemCommand = 1, Points = new double[] { 0, 0 } };
        GraphicPath path = new GraphicPath(cmd);
        
        OperandStack stack = new OperandStack();
        // Holds values produced by CallOtherSubr. PopOtherSubrResult (escape 17) moves them one at
        // a time onto the operand stack.
        OperandStack subsr = new OperandStack();
        Execute(buffer, 0, stack, subsr, path,this.activeSubrs);
        // Program coordinates are in font units; scaling by 1/UnitsPerEm maps them to glyph space,
        // so 1000 units become 1.0 when UnitsPerEm is 1000.
        PdfMatrix pdfMatrix = new PdfMatrix(1.0 / font.UnitsPerEm, 0, 0, 1.0 / font.UnitsPerEm, 0, 0);
        path.Transform(pdfMatrix);
        
        
        glyphDefinitionType.Paths.Add(path);
      }
      return glyphDefinitionType;
    }

    /// <summary>
    /// Bytes 32 to 255 begin numbers that are pushed onto the stack, and bytes below 32 are
    /// operators whose methods pop their operands. A number or escape cut short by the end of the
    /// program clears the stack, and for the two-byte forms 247 to 254 Execute also returns at
    /// once. Nested calls from CallSubr and Seac share this stack and path, so operands left by a
    /// caller are seen by the subroutine.
    /// </summary>
    private void Execute(byte[] charString, int previousAddress, OperandStack stack, OperandStack otherSubrResults, GraphicPath path, Dictionary<int,int> activeSubrIndices)
    {
      bool reset = true;
      int num = 0;
      double operand;
      for (int i = 0; i < charString.Length; i++)
      {
        num = charString[i];
				if (num >= 32 && num <= 246)
        {
          // One-byte numbers map 32 to 246 onto -107 through 107; for example, 139 gives 0 and 200
          // gives 61.
          operand = num - 139;
          stack.Push(operand);
          continue;
        }
        else if (num >= 247 && num <= 250)
        {
          if (i + 1 < charString.Length)
          {
            int num3 = charString[i + 1];
            // Covers 108 to 1131: bytes 247, 0 give 108, and bytes 250, 255 give 3 * 256 + 255 +
            // 108 = 1131. The i++ skips the second byte.
            operand = ((num - 247) * 256) + num3 + 108;
            stack.Push(operand);
            i++;
            continue;
          }
          else
          {
            stack.Clear();
            return;
          }
        }
        else if (num >= 251 && num <= 254)
        {
          if (i + 1 < charString.Length)
          {
            int num4 = charString[i + 1];
            // Negative mirror of the form above: bytes 251, 0 give -108, and bytes 254, 255 give
            // -1131.
            operand = ((-(num - 251) * 256) - num4) - 108;
            stack.Push(operand);
            i++;
            continue;
          }
          else
          {
            stack.Clear();
            return;
          }
        }
        switch (num)
        {        
          // These operator codes have no effect here. Operands already pushed stay on the stack
          // for the next operator.
          case 2:
            break;
          case 15:
            break;
          case 16:
            break;
          case 17:
            break;
          case 1:
            HStem(stack);
            break;
          case 3:
            VStem(stack);
            break;
          case 4:
            VMoveTo(stack, path, ref reset);
            break;
          case 5:
            RLineTo(stack, path);
            break;
          case 6:
            HLineTo(stack, path);
            break;
          case 7:
            VLineTo(stack, path);
            break;
          case 8:
            RRCurveTo(stack, path);
            break;
          case 9:
            ClosePath(stack, path);
            break;
          case 19:
            break;
          case 20:
            break;
          case 23:
            break;
          case 24:
            break;
          case 25:
            break;
          case 26:
            break;
          case 27:
            break;
          case 28:
            if (i + 2 < charString.Length)
            {
              // Reads the next two bytes as a big-endian 16-bit value. The cast to short makes it
              // signed, so bytes FF FE give -2.
              operand = (short)((charString[i + 1] << 8) + charString[i + 2]);
              stack.Push(operand);
              i += 2;
            }
            else
            {
              stack.Clear();
            }
            break;
          case 29:
            break;
          case 10:
            CallSubr(previousAddress, stack, otherSubrResults, path, activeSubrIndices);
            break;

          case 11:
            // Return does nothing itself. A subroutine's nested Execute finishes when its loop
            // runs out of bytes.
            Return();
            break;

          case 12:
            // The byte after 12 selects the operator, and i++ skips that byte. Unlisted second
            // bytes have no effect, and a 12 with no following byte clears the stack.
            if (i + 1 < charString.Length)
            {
              switch (charString[i + 1])
              {         

                case 1:
                  VStem3(stack);
                  break;
                case 2:
                  HStem3(stack);
                  break;
                case 6:
                  Seac(stack, otherSubrResults, path, activeSubrIndices);
                  break;
                case 7:
                  Sbw(stack, path);
                  break;
                case 12:
                  Div(stack);
                  break;
                case 16:
                  CallOtherSubr(stack, otherSubrResults, path);
                  break;
                case 17:
                  PopOtherSubrResult(stack,otherSubrResults);
                  break;
                case 33:
                  SetCurrentPoint(stack, path);
                  break;

                default:
                  break;
              }
              i++;
            }
            else
            {
              stack.Clear();
            }
            break;
          case 13:
            Hsbw(stack, path);
            break;
          case 14:
            EndChar(stack, path);
            break;         
          case 18:
            HStem(stack);
            break;
          case 21:
            RMoveTo(stack, path, ref reset);
            break;
          case 22:
            HMoveTo(stack, path, ref reset);
            break;
          case 30:
            VHCurveTo(stack, path);
            break;
					case 255:
						// Reads four bytes as a big-endian 32-bit int. A first byte of 0x80 or
						// more lands in the sign bit, so FF FF FF FF gives -1.
						if (i + 4 < charString.Length)
							operand = (charString[i + 1] << 24) + (charString[i + 2] << 16) + (charString[i + 3] << 8) + charString[i + 4];
						else
						{
							stack.Clear();
							break;
						}
						stack.Push(operand);
						i += 4;
						break;
					default:
            // Code 31 draws a horizontal-then-vertical curve. Any other code not listed above has
            // no effect.
            if (num == 31)
              HVCurveTo(stack, path);
            break;
        }
      }
    }

    /// <summary>
    /// Stem hints do not shape the outline. The hint operands are popped and the rest of the stack
    /// is cleared, so the next operator starts from an empty stack.
    /// </summary>
    private void HStem(OperandStack stack)
    {
      stack.Pop();
      stack.Pop();
      stack.Clear();
    }

    private void HStem3(OperandStack stack)
    {
      stack.Pop();
      stack.Pop();
      stack.Pop();
      stack.Pop();
      stack.Pop();
      stack.Pop();
      stack.Clear();
    }

    private void VStem(OperandStack stack)
    {
      stack.Pop();
      stack.Pop();
      stack.Clear();
    }


    private void VStem3(OperandStack stack)
    {
      stack.Pop();
      stack.Pop();
      stack.Pop();
      stack.Pop();
      stack.Pop();
      stack.Pop();
      stack.Clear();
    }

    /// <summary>
    /// Returns the number of mask bytes, one per eight hints rounded up: a hintCount of 9 gives (8
    /// / 8) + 1 = 2, and 0 gives 0. Any operands left on the stack are first taken as vertical
    /// stems.
    /// </summary>
    private int HintMask(OperandStack stack, ref int hintCount, ref bool outputMap)
    {
      int result = 0;
      if (stack.Count > 0)
      {
        VStem(stack);
      }
      if (hintCount > 0)
      {
        result = ((hintCount - 1) / 8) + 1;
      }
      stack.Clear();
      return result;

    }

    private int CntrMask(OperandStack stack, ref int hintCount, ref bool outputMap)
    {
      int result = 0;
      if (stack.Count > 0)
      {
        VStem(stack);
      }
      if (hintCount > 0)
      {
        result = ((hintCount - 1) / 8) + 1;
      }
      stack.Clear();
      return result;
    }

    /// <summary>
    /// Both coordinates are discarded, so the current point stays where the drawing operators left
    /// it.
    /// </summary>
    private void SetCurrentPoint(OperandStack stack, GraphicPath path)
    {
      stack.Pop();
      stack.Pop();
      stack.Clear();
    }

    /// <summary>
    /// Operands are the side-bearing x and then the width. The width is popped and dropped, and the
    /// side bearing becomes the path's move offset with y = 0.
    /// </summary>
    private void Hsbw(OperandStack stack, GraphicPath path)
    {
      stack.Pop();
      double destinationIndex = stack.Pop();
      path.SetMoveToOffset(destinationIndex, 0);
      stack.Clear();
    }

    /// <summary>
    /// Operands are sbx, sby, wx, wy. The two widths are popped first, then sby into sourceIndex
    /// and sbx into destinationIndex, which set the move offset to (sbx, sby).
    /// </summary>
    private void Sbw(OperandStack stack, GraphicPath path)
    {
      stack.Pop();
      stack.Pop();
      double sourceIndex = stack.Pop();
      double destinationIndex = stack.Pop();
      path.SetMoveToOffset(destinationIndex, sourceIndex);
      stack.Clear();
    }

    /// <summary>
    /// The top of the stack is dy and the next value is dx. During flex the pair goes into the
    /// current flexPoints slot, and it is dropped if the slot index is outside 0 to 6.
    /// </summary>
    private void RMoveTo(OperandStack stack, GraphicPath path, ref bool outputMap)
    {
      double valueY = stack.Pop();
      double value = stack.Pop();
      if (inFlex && flexIndex >= 0 && flexIndex < 7)
      {
        flexPoints[flexIndex] = new PdfPoint();
        flexPoints[flexIndex].X = value;
        flexPoints[flexIndex].Y = valueY;
      }
      else
      {
        path.MoveToRelative(value, valueY);
      }

      stack.Clear();
    }

    private void HMoveTo(OperandStack stack, GraphicPath path, ref bool outputMap)
    {
      double sourceIndex = stack.Pop();
      if (inFlex && flexIndex >= 0 && flexIndex < 7)
      {
        flexPoints[flexIndex] = new PdfPoint();
        flexPoints[flexIndex].X = (float)sourceIndex;
        flexPoints[flexIndex].Y = 0;
      }
      else
      {
        path.MoveToRelative(sourceIndex, 0);
      }

      stack.Clear();
    }

    private void VMoveTo(OperandStack stack, GraphicPath path, ref bool outputMap)
    {
      double sourceIndex = stack.Pop();
      if (inFlex && flexIndex >= 0 && flexIndex < 7)
      {
        flexPoints[flexIndex] = new PdfPoint();
        flexPoints[flexIndex].X = 0;
        flexPoints[flexIndex].Y = sourceIndex;
      }
      else
      {
        path.MoveToRelative(0, sourceIndex);
      }

      stack.Clear();
    }

    /// <summary>
    /// Pops dy and then dx, and draws the relative line (dx, dy).
    /// </summary>
    private void RLineTo(OperandStack stack, GraphicPath path)
    {
      double destinationIndex = stack.Pop();
      double sourceIndex = stack.Pop();
      path.LineToRelative(sourceIndex, destinationIndex);
      stack.Clear();
    }

    private void HLineTo(OperandStack stack, GraphicPath path)
    {
      double sourceIndex = stack.Pop();
      path.LineToRelative(sourceIndex, 0);
      stack.Clear();
    }

    private void VLineTo(OperandStack stack, GraphicPath path)
    {
      double sourceIndex = stack.Pop();
      path.LineToRelative(0, sourceIndex);
    }

    /// <summary>
    /// The operands arrive as dx1 dy1 dx2 dy2 dx3 dy3, so popping fills the variables from the end:
    /// Point1X holds dy3 and Point3Y holds dx1. The call lists them in reverse to restore push
    /// order.
    /// </summary>
    private void RRCurveTo(OperandStack stack, GraphicPath path)
    {
      double Point1X = stack.Pop();
      double Point1Y = stack.Pop();
      double Point2X = stack.Pop();
      double Point2Y = stack.Pop();
      double Point3X = stack.Pop();
      double Point3Y = stack.Pop();
      path.CurveToRelative(Point3Y, Point3X, Point2Y, Point2X, Point1Y, Point1X);
      stack.Clear();
    }

    /// <summary>
    /// Reads from the bottom of the stack. While eight or more operands remain, six become a
    /// relative curve, and the last two become a relative line; eight operands give one curve and
    /// one line.
    /// </summary>
    private void RCurveLine(OperandStack stack, GraphicPath path)
    {
      while (stack.Count >= 8)
      {
        double Point1X = stack.PopBottom();
        double Point1Y = stack.PopBottom();
        double Point2X = stack.PopBottom();
        double Point2Y = stack.PopBottom();
        double Point3X = stack.PopBottom();
        double Point3Y = stack.PopBottom();
        path.CurveToRelative(Point1X, Point1Y, Point2X, Point2Y, Point3X, Point3Y);
      }
      double sourceIndex = stack.PopBottom();
      double destinationIndex = stack.PopBottom();
      path.LineToRelative(sourceIndex, destinationIndex);
      stack.Clear();
    }

    /// <summary>
    /// While eight or more operands remain, pairs from the bottom become relative lines, leaving
    /// six for a final curve. Ten operands give two lines and one curve.
    /// </summary>
    private void RLineCurve(OperandStack stack, GraphicPath path)
    {
      while (stack.Count >= 8)
      {
        double sourceIndex = stack.PopBottom();
        double destinationIndex = stack.PopBottom();
        path.LineToRelative(sourceIndex, destinationIndex);
      }
      double index = stack.PopBottom();
      double offset = stack.PopBottom();
      double Point1X = stack.PopBottom();
      double Point1Y = stack.PopBottom();
      double Point2X = stack.PopBottom();
      double Point2Y = stack.PopBottom();
      path.CurveToRelative(index, offset, Point1X, Point1Y, Point2X, Point2Y);
      stack.Clear();
    }

    /// <summary>
    /// With an odd count, the first operand is a dx used by the first curve only. Each following
    /// group of four is dy1, dx2, dy2, dy3, with dx3 set to 0.
    /// </summary>
    private void VVCurveTo(OperandStack stack, GraphicPath path)
    {
      double value = 0;
      if (stack.Count % 2 == 1)
      {
        value = stack.PopBottom();
      }
      while (stack.Count >= 4)
      {
        double Point1Y = stack.PopBottom();
        double Point2X = stack.PopBottom();
        double Point2Y = stack.PopBottom();
        double Point3Y = stack.PopBottom();
        path.CurveToRelative(value, Point1Y, Point2X, Point2Y, 0, Point3Y);
        value = 0;
      }
      stack.Clear();
    }

    /// <summary>
    /// With an odd count, the leading operand is the first curve's dy1. Each group of four is dx1,
    /// dx2, dy2, dx3, with dy3 set to 0.
    /// </summary>
    private void HHCurveTo(OperandStack stack, GraphicPath path)
    {
      double value = 0;
      if (stack.Count % 2 == 1)
      {
        value = stack.PopBottom();
      }
      while (stack.Count >= 4)
      {
        double Point1X = stack.PopBottom();
        double Point2X = stack.PopBottom();
        double Point2Y = stack.PopBottom();
        double Point3X = stack.PopBottom();
        path.CurveToRelative(Point1X, value, Point2X, Point2Y, Point3X, 0);
        value = 0;
      }
      stack.Clear();
    }

    /// <summary>
    /// Operands are dy1 dx2 dy2 dx3. The curve starts vertical and ends horizontal, so its dx1 and
    /// dy3 are 0.
    /// </summary>
    private void VHCurveTo(OperandStack stack, GraphicPath path)
    {
      double sourceIndex = stack.Pop();
      double destinationIndex = stack.Pop();
      double index = stack.Pop();
      double offset = stack.Pop();
      path.CurveToRelative(0, offset, index, destinationIndex, sourceIndex, 0);
      stack.Clear();
    }

    /// <summary>
    /// Operands are dx1 dx2 dy2 dy3. The curve starts horizontal and ends vertical, so its dy1 and
    /// dx3 are 0.
    /// </summary>
    private void HVCurveTo(OperandStack stack, GraphicPath path)
    {
      double sourceIndex = stack.Pop();
      double destinationIndex = stack.Pop();
      double index = stack.Pop();
      double offset = stack.Pop();
      path.CurveToRelative(offset, 0, index, destinationIndex, 0, sourceIndex);
	
      stack.Clear();
    }

    /// <summary>
    /// Takes twelve operands from the bottom, six per relative curve, and draws the two curves in
    /// order. Anything left over is cleared.
    /// </summary>
    private void Flex(OperandStack stack, GraphicPath path)
      {
      double Point1X = stack.PopBottom();
      double Point1Y = stack.PopBottom();
      double Point2X = stack.PopBottom();
      double Point2Y = stack.PopBottom();
      double Point3X = stack.PopBottom();
      double Point3Y = stack.PopBottom();
      path.CurveToRelative(Point1X, Point1Y, Point2X, Point2Y, Point3X, Point3Y);
      Point1X = stack.PopBottom();
      Point1Y = stack.PopBottom();
      Point2X = stack.PopBottom();
      Point2Y = stack.PopBottom();
      Point3X = stack.PopBottom();
      Point3Y = stack.PopBottom();
      path.CurveToRelative(Point1X, Point1Y, Point2X, Point2Y, Point3X, Point3Y);
      stack.Clear();
      }

    private void HFlex(OperandStack stack, GraphicPath path)
      {
      double Point1X = stack.PopBottom();
      double Point1Y = stack.PopBottom();
      double Point2X = stack.PopBottom();
      double Point2Y = stack.PopBottom();
      double Point3X = stack.PopBottom();
      double Point3Y = stack.PopBottom();
      double Point3X2 = stack.PopBottom();
      path.CurveToRelative(Point1X, 0, Point1Y, Point2X, Point2Y, 0);
      path.CurveToRelative(Point3X, 0, Point3Y, 0, Point3X2, 0);
      stack.Clear();
      }

    /// <summary>
    /// The five dx and five dy values among the first ten operands are summed. The eleventh operand
    /// goes on the axis whose sum has the larger magnitude, and the other end coordinate is 0; a dx
    /// sum of 40 and a dy sum of 3 put it on x.
    /// </summary>
    private void Flex1(OperandStack stack, GraphicPath path)
      {
      double value1 = stack.PopBottom();
      double value2 = stack.PopBottom();
      double value3 = stack.PopBottom();
      double value4 = stack.PopBottom();
      double value5 = stack.PopBottom();
      double value6 = stack.PopBottom();
      double value7 = stack.PopBottom();
      double value8 = stack.PopBottom();
      double value9 = stack.PopBottom();
      double value10 = stack.PopBottom();
      double sum1 = value1 + value3 + value5 + value7 + value9;
      double sum2 = value2 + value4 + value6 + value8 + value10;
      double value11 = stack.PopBottom();
      double Point3X = 0;
      double Point3Y = 0;
      if (Math.Abs(sum1) > Math.Abs(sum2))
        Point3X = value11;
      else
        Point3Y = value11;
      path.CurveToRelative(value1, value2, value3, value4, value5, value6);
      path.CurveToRelative(value7, value8, value9, value10, Point3X, Point3Y);
      stack.Clear();
      }

    private void HFlex1(OperandStack stack, GraphicPath path)
      {
      double Point1X = stack.PopBottom();
      double Point1Y = stack.PopBottom();
      double Point2X = stack.PopBottom();
      double Point2Y = stack.PopBottom();
      double Point3X = stack.PopBottom();
      double Point3Y = stack.PopBottom();
      double value1 = stack.PopBottom();
      double value2 = stack.PopBottom();
      double value3 = stack.PopBottom();
      path.CurveToRelative(Point1X, Point1Y, Point2X, Point2Y, Point3X, 0);
      path.CurveToRelative(Point3Y, 0, value1, value2, value3, 0);
      stack.Clear();
      }

    private void ClosePath(OperandStack stack, GraphicPath path)
      {
      path.ClosePath();
      }

    /// <summary>
    /// Only closes the current subpath; the stack is left as it is.
    /// </summary>
    private void EndChar(OperandStack stack, GraphicPath path)
      {
      path.ClosePath();
      }

    /// <summary>
    /// Draws an accented character from two built-in programs. The base program runs first, then
    /// the path moves to (adx, ady) and the accent program runs, both through the shared stacks and
    /// path. If there are fewer than four operands or either code has no program, nothing is drawn.
    /// </summary>
    private void Seac(OperandStack stack, OperandStack otherSubrResults, GraphicPath path, Dictionary<int, int> activeSubrIndices)
    {


			this.accentDepth++;
      if (this.accentDepth >= 8)
        return;

			byte[] address1;
			byte[] address2;
			double index;
			double result;

			PopSeacArguments(stack, out address1, out address2, out index, out result);
      if (address1 != null)
      {
        if (address2 != null)
        {
          Execute(address2, 0, stack, otherSubrResults, path, activeSubrIndices);
          path.MoveTo(index, result);
          Execute(address1, 0, stack, otherSubrResults, path, activeSubrIndices);
        }
      }
      this.accentDepth--;
    }

    /// <summary>
    /// Drops operands from the bottom until four remain, then reads them in push order: adx, ady,
    /// base code, accent code. With asb adx ady 65 194, asb is dropped, 65 selects the base program
    /// and 194 the accent.
    /// </summary>
    private void PopSeacArguments(OperandStack stack, out byte[] value1, out byte[] value2, out double value3, out double value4)
    {
      int num2;
			int num1;
      value4 = value3 = 0;
      value2 = value1 = null;
      if (stack.Count >= 4)
        {
        while (stack.Count >= 5)
          {
          stack.PopBottom();
          }
        value3 = stack.PopBottom();
        value4 = stack.PopBottom();
        num2 = (int)stack.PopBottom();
        num1 = (int)stack.PopBottom();
        value2 = this.font.BuiltInCharStringForCode(num2);          
        value1 = this.font.BuiltInCharStringForCode(num1);
        }
      }

    private void Return()
    {
    }

    /// <summary>
    /// Pops the subroutine number and runs that program inside the caller's state. The index stays
    /// in activeSubrIndices only while the subroutine runs, so a later separate call works, while a
    /// call reaching it from inside itself returns at once. A number with no program is skipped.
    /// </summary>
    private void CallSubr(int address, OperandStack stack, OperandStack otherSubrResults, GraphicPath path, Dictionary<int, int> activeSubrIndices)
    {
			int subr_index = (int)stack.Pop();
      if (activeSubrIndices.ContainsKey(subr_index))
        return;
			
			activeSubrIndices[subr_index] = subr_index;
			byte[] subr = this.font.Subr(subr_index);
			if (subr != null)
			{
				Execute(subr, address, stack, otherSubrResults, path, activeSubrIndices);
			}

			activeSubrIndices.Remove(subr_index);
		}

    /// <summary>
    /// Pops the other-subroutine number and drops the argument count beneath it. Number 1 starts
    /// flex, 2 advances to the next slot, 0 ends flex, and 3 pushes 3 as its result; other numbers
    /// do nothing more.
    /// </summary>
    private void CallOtherSubr(OperandStack stack, OperandStack otherSubrResults, GraphicPath path)
    {
      int operand = (int)stack.Pop();
      stack.Pop();

			switch (operand)
			{
				case 0:
					// Pops y, then x, then one more value. Pushing y before x makes the first
					// later PopOtherSubrResult return x and the second return y.
					int y = (int)stack.Pop();
					int x = (int)stack.Pop();
					stack.Pop();
					if (flexIndex == 7)
					{
						// Slot 0 is the reference point and is not drawn; its offset is added to
						// slot 1's. So slot 0 = (5, 0) and slot 1 = (10, 2) give a first control
						// offset of (15, 2).
						var x1 = flexPoints[0].X;
						var y1 = flexPoints[0].Y;

						var x2 = x1 + flexPoints[1].X;
						var y2 = y1 + flexPoints[1].Y;
						var x3 = flexPoints[2].X;
						var y3 = flexPoints[2].Y;
						var x4 = flexPoints[3].X;
						var y4 = flexPoints[3].Y;
						path.CurveToRelative(x2, y2, x3, y3, x4, y4);

						x2 = flexPoints[4].X;
						y2 = flexPoints[4].Y;
						x3 = flexPoints[5].X;
						y3 = flexPoints[5].Y;
						x4 = flexPoints[6].X;
						y4 = flexPoints[6].Y;
						path.CurveToRelative(x2, y2, x3, y3, x4, y4);
					}
					inFlex = false;
					flexIndex = 0;

					otherSubrResults.Push(y);
					otherSubrResults.Push(x);
					break;
				case 1:
					inFlex = true;
					flexIndex = 0;
					break;
				case 2:
					flexIndex++;
					break;
				case 3:
					otherSubrResults.Push(3);
					break;
				default:
					break;
			}
		}

    /// <summary>
    /// An empty result stack yields 0, so exactly one value is pushed either way.
    /// </summary>
    private void PopOtherSubrResult(OperandStack stack, OperandStack otherSubrResults)
    {
      if (otherSubrResults.Count > 0)
      {
        double value = otherSubrResults.Pop();
        stack.Push(value);
      }
      else
      {
        stack.Push(0);
      }

    }

    /// <summary>
    /// And, Or, Not and Eq push 1 or 0, and any nonzero operand counts as true.
    /// </summary>
    private void And(OperandStack stack)
    {
      double destinationIndex = stack.Pop();
      double sourceIndex = stack.Pop();
      if ((sourceIndex != 0) && (destinationIndex != 0))
      {
        stack.Push(1);
      }
      else
      {
        stack.Push(0);
      }

    }

    private void Or(OperandStack stack)
    {
      double destinationIndex = stack.Pop();
      double sourceIndex = stack.Pop();
      if ((sourceIndex != 0) || (destinationIndex != 0))
      {
        stack.Push(1);
      }
      else
      {
        stack.Push(0);
      }

    }

    private void Not(OperandStack stack)
    {
      double offset = stack.Pop();
      if (offset == 0)
      {
        stack.Push(1);
      }
      else
      {
        stack.Push(0);
      }

    }

    private void Eq(OperandStack stack)
    {
      double destinationIndex = stack.Pop();
      double sourceIndex = stack.Pop();
      if (sourceIndex == destinationIndex)
      {
        stack.Push(1);
      }
      else
      {
        stack.Push(0);
      }
    }

    /// <summary>
    /// Operands are s1 s2 v1 v2: v2 is popped first, then v1, s2 and s1. s1 is pushed when v1 &lt;=
    /// v2, otherwise s2, so 10 20 3 5 gives 10.
    /// </summary>
    private void IfElse(OperandStack stack)
    {
      double destinationIndex = stack.Pop();
			double sourceIndex = stack.Pop();
			double sss = stack.Pop();
			double ddd = stack.Pop();
			if (sourceIndex <= destinationIndex)
			{
        stack.Push(ddd);
      }
      else
      {
        stack.Push(sss);
      }
    }

    private void Put(OperandStack stack)
    {
      int index = (int)stack.Pop();
      double value = stack.Pop();
      if (index >= 0 && index < storage.Length)
      {
        storage[index] = value;
      }
    }

    private void Get(OperandStack stack)
    {
      int index = (int)stack.Pop();
      if (index >= 0 && index < storage.Length)
      {
        stack.Push(storage[index]);
      }
    }

    /// <summary>
    /// Pushes a value in (0, 1], replacing a zero draw with 1; a new Random is created on each
    /// call.
    /// </summary>
    private void RandomValue(OperandStack stack)
    {
      double interim = (float)new Random().NextDouble();
      if (interim == 0)
        interim = 1;

      stack.Push(interim);
    }

    /// <summary>
    /// A negative operand is treated as 0, so -4 gives 0 rather than NaN.
    /// </summary>
    private void Sqrt(OperandStack stack)
      {
      double value = stack.Pop();
      if (value < 0)
        value = 0;
      stack.Push((float)Math.Sqrt(value));
      }

    private void Drop(OperandStack stack)
      {
      stack.Pop();
      }

    private void Abs(OperandStack stack)
      {
      double value = stack.Pop();
      stack.Push(Math.Abs(value));
      }

    private void Add(OperandStack stack)
      {
      double destinationIndex = stack.Pop();
      double sourceIndex = stack.Pop();
      stack.Push(sourceIndex + destinationIndex);
      }

    private void Exch(OperandStack stack)
      {
      double destinationIndex = stack.Pop();
      double sourceIndex = stack.Pop();
      stack.Push(destinationIndex);
      stack.Push(sourceIndex);
      }

    private void Sub(OperandStack stack)
      {
      double destinationIndex = stack.Pop();
      double sourceIndex = stack.Pop();
      stack.Push(sourceIndex - destinationIndex);
      }

    /// <summary>
    /// Pops the divisor and then the dividend, so 10 4 gives 2.5. A zero divisor pushes 0 instead
    /// of an infinity.
    /// </summary>
    private void Div(OperandStack stack)
      {
      double destinationIndex = stack.Pop();
      double sourceIndex = stack.Pop();
      if (destinationIndex == 0)
        {
        stack.Push(0);
        }
      else
        {
        stack.Push(sourceIndex / destinationIndex);
        }
      }

    private void Neg(OperandStack stack)
      {
      double value = stack.Pop();
      stack.Push(-value);
      }

    private void Mul(OperandStack stack)
      {
      double value1 = stack.Pop();
      double value2 = stack.Pop();
      stack.Push(value2 * value1);
      }

    /// <summary>
    /// After the index is popped, the element at position Count - index - 1 is copied, so an index
    /// of 0 copies the element at Count - 1. A negative or too-large index is treated as 0.
    /// </summary>
    private void Index(OperandStack stack)
      {
      int index = (int)stack.Pop();
      if (index < 0 || index >= stack.Count)
        index = 0;
      stack.Push(stack[stack.Count - index - 1]);
      }

    /// <summary>
    /// Pops the shift and then the count. A count of zero or less leaves the stack unchanged.
    /// </summary>
    private void Roll(OperandStack stack)
      {
      int shift = (int)stack.Pop();
      int count = (int)stack.Pop();
      if (count > 0)
        stack.Roll(count, shift);
      }

    private void Dup(OperandStack stack)
      {
      stack.Push(stack.Peek());
      }
  }


}
