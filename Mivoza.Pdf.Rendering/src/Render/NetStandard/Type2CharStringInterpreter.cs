/*
 * Turns the Type 2 charstring of a CFF glyph into a GraphicPath. GetOutline creates the path. Run
 * loads a glyph's charstring and resets the per-glyph state. Execute decodes operands onto the
 * shared stack and dispatches operators, recursing into subroutines; through Accent it also runs a
 * base glyph and an accent glyph into the same path. Drawing operators go through MoveTo, LineTo
 * and CurveTo, which keep the current point in x and y, and two-byte escape operators go to
 * Escape. All of this state lives in fields of one instance, so calls on it must not overlap.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Rendering.Core;
using Mivoza.Pdf.Rendering.Core.Fonts;

namespace Mivoza.Pdf.Render.NetStandard
{
    /// <summary>
    /// Runs the Type 2 charstring of a CFF glyph and builds its outline, scaled by the font matrix
    /// to units of the em. Hints are skipped; subroutines, flex and accented characters (endchar
    /// with four arguments) are followed.
    /// </summary>
    internal class Type2CharStringInterpreter
    {
        private readonly CffFontProgram font;
        /// <summary>
        /// Operand stack shared by a charstring and every subroutine it calls, so arguments pushed
        /// before callsubr stay visible inside it.
        /// </summary>
        private readonly List<double> stack = new List<double>();
        /// <summary>
        /// Transient array for put and get; Run does not reset it, so values carry over between
        /// glyphs of one instance.
        /// </summary>
        private readonly double[] storage = new double[32];
        /// <summary>
        /// Fixed seed, so the random operator yields the same sequence on every run.
        /// </summary>
        private readonly Random random = new Random(0);
        private GraphicPath path;
        /// <summary>
        /// Set by MoveTo once a contour has started, so the next moveto and the end of GetOutline
        /// close it.
        /// </summary>
        private bool open;
        /// <summary>
        /// True once the first stack-clearing operator has had the chance to consume a leading
        /// width.
        /// </summary>
        private bool widthRead;
        /// <summary>
        /// Stem count so far, used to size hintmask and cntrmask data.
        /// </summary>
        private int stems;
        private double x;
        private double y;
        /// <summary>
        /// Font dict of the glyph being run, which selects the local subroutines.
        /// </summary>
        private int fontDict;

        internal Type2CharStringInterpreter(CffFontProgram font)
        {
            this.font = font;
        }

        /// <summary>
        /// The outline of a glyph.
        /// </summary>
        internal GlyphDefinition GetOutline(int glyph)
        {
            GlyphDefinition result = new GlyphDefinition();
            // The path starts with a placeholder item whose command is byte.MaxValue; RemoveFirst
            // drops it after the glyph has run and before the transform.
            path = new GraphicPath(new GraphicPathItem { ItemCommand = byte.MaxValue, Points = new double[0] });
            Run(glyph, 0, 0);
            // The last contour has no following moveto to close it, so it is closed here.
            if (open)
            {
                path.ClosePath();
            }
            path.RemoveFirst();
            // Without a font matrix, 1000 units per em is assumed: a point at x 500 becomes 0.5.
            PdfMatrix matrix = font.TopDict.FontMatrix ?? new PdfMatrix(0.001, 0, 0, 0.001, 0, 0);
            path.Transform(matrix);
            result.Paths.Add(path);
            return result;
        }

        private void Run(int glyph, double dx, double dy)
        {
            // A glyph without a charstring adds nothing, which leaves an empty outline for a plain
            // glyph.
            byte[] charString = font.GetCharString(glyph);
            if (charString == null)
            {
                return;
            }
            fontDict = font.GetFontDictIndex(glyph);
            // State is reset per glyph, so an accent run through Accent starts with an empty
            // stack, the width unread, no stems and its current point at the given offset.
            stack.Clear();
            widthRead = false;
            stems = 0;
            x = dx;
            y = dy;
            Execute(charString, 0);
        }

        /// <summary>
        /// Runs a charstring; returns true when endchar was reached.
        /// </summary>
        private bool Execute(byte[] code, int depth)
        {
            int i = 0;
            while (i < code.Length)
            {
                int b0 = code[i++];
                // Bytes 32 and above, and 28, are operands pushed onto the stack; lower bytes are
                // operators.
                if (b0 >= 32 || b0 == 28)
                {
                    if (b0 == 28)
                    {
                        // Two bytes, big-endian, read as a signed 16-bit integer.
                        stack.Add((short)((code[i] << 8) | code[i + 1]));
                        i += 2;
                    }
                    else if (b0 <= 246)
                    {
                        // One byte: 139 is 0, 32 is -107, 246 is 107.
                        stack.Add(b0 - 139);
                    }
                    else if (b0 <= 250)
                    {
                        // Two bytes, 108 to 1131: 248 then 10 gives 256 + 10 + 108 = 374.
                        stack.Add((b0 - 247) * 256 + code[i++] + 108);
                    }
                    else if (b0 <= 254)
                    {
                        // The negative mirror of the above, -108 to -1131.
                        stack.Add(-(b0 - 251) * 256 - code[i++] - 108);
                    }
                    else
                    {
                        // Byte 255: four bytes as a signed 16.16 fixed-point number; bytes 0, 1,
                        // 128, 0 give 98304 / 65536 = 1.5.
                        int value = (code[i] << 24) | (code[i + 1] << 16) | (code[i + 2] << 8) | code[i + 3];
                        stack.Add(value / 65536.0);
                        i += 4;
                    }
                    continue;
                }
                switch (b0)
                {
                    // Stem hints: each pair of arguments is one stem, counted for hintmask; an odd
                    // count means a width leads them.
                    case 1:
                    case 3:
                    case 18:
                    case 23:
                        ReadWidth(stack.Count % 2 == 1);
                        stems += stack.Count / 2;
                        stack.Clear();
                        break;
                    case 19:
                    case 20:
                        ReadWidth(stack.Count % 2 == 1);
                        stems += stack.Count / 2;
                        stack.Clear();
                        // The mask holds one bit per stem, rounded up to whole bytes: 9 stems skip
                        // 2 bytes. Pending arguments are counted as stems first, as an implied
                        // vstem.
                        i += (stems + 7) / 8;
                        break;
                    case 21:
                        // rmoveto takes two arguments, so a third means the width came first.
                        ReadWidth(stack.Count > 2);
                        MoveTo(x + Arg(0), y + Arg(1));
                        stack.Clear();
                        break;
                    case 22:
                        // hmoveto and vmoveto take one argument, so a second is the width.
                        ReadWidth(stack.Count > 1);
                        MoveTo(x + Arg(0), y);
                        stack.Clear();
                        break;
                    case 4:
                        ReadWidth(stack.Count > 1);
                        MoveTo(x, y + Arg(0));
                        stack.Clear();
                        break;
                    case 5:
                        // rlineto: pairs of dx, dy; an unpaired trailing value is dropped.
                        for (int k = 0; k + 1 < stack.Count; k += 2)
                        {
                            LineTo(x + stack[k], y + stack[k + 1]);
                        }
                        stack.Clear();
                        break;
                    case 6:
                    case 7:
                        {
                            // hlineto starts horizontal and vlineto vertical; each further step
                            // turns the other way.
                            bool horizontal = b0 == 6;
                            for (int k = 0; k < stack.Count; k++)
                            {
                                if (horizontal)
                                {
                                    LineTo(x + stack[k], y);
                                }
                                else
                                {
                                    LineTo(x, y + stack[k]);
                                }
                                horizontal = !horizontal;
                            }
                            stack.Clear();
                        }
                        break;
                    case 8:
                        // rrcurveto: groups of six relative values, one curve each.
                        for (int k = 0; k + 5 < stack.Count; k += 6)
                        {
                            CurveTo(stack[k], stack[k + 1], stack[k + 2], stack[k + 3], stack[k + 4], stack[k + 5]);
                        }
                        stack.Clear();
                        break;
                    case 24:
                        {
                            int k = 0;
                            // rcurveline: curves run until only two values are left, which make
                            // the final line; 8 values give one curve, then a line.
                            for (; k + 7 < stack.Count; k += 6)
                            {
                                CurveTo(stack[k], stack[k + 1], stack[k + 2], stack[k + 3], stack[k + 4], stack[k + 5]);
                            }
                            if (k + 1 < stack.Count)
                            {
                                LineTo(x + stack[k], y + stack[k + 1]);
                            }
                            stack.Clear();
                        }
                        break;
                    case 25:
                        {
                            int k = 0;
                            // rlinecurve: lines run until six values are left for the final curve.
                            for (; k + 7 < stack.Count; k += 2)
                            {
                                LineTo(x + stack[k], y + stack[k + 1]);
                            }
                            if (k + 5 < stack.Count)
                            {
                                CurveTo(stack[k], stack[k + 1], stack[k + 2], stack[k + 3], stack[k + 4], stack[k + 5]);
                            }
                            stack.Clear();
                        }
                        break;
                    case 26:
                        {
                            int k = 0;
                            double dx1 = 0;
                            // vvcurveto: an odd count means the first value is dx1 of the first
                            // curve only, so 5 values give one curve that starts slanted; the rest
                            // start and end vertical.
                            if (stack.Count % 2 == 1)
                            {
                                dx1 = stack[0];
                                k = 1;
                            }
                            for (; k + 3 < stack.Count; k += 4)
                            {
                                CurveTo(dx1, stack[k], stack[k + 1], stack[k + 2], 0, stack[k + 3]);
                                dx1 = 0;
                            }
                            stack.Clear();
                        }
                        break;
                    case 27:
                        {
                            // hhcurveto: the same with dy1 and curves that run horizontally.
                            int k = 0;
                            double dy1 = 0;
                            if (stack.Count % 2 == 1)
                            {
                                dy1 = stack[0];
                                k = 1;
                            }
                            for (; k + 3 < stack.Count; k += 4)
                            {
                                CurveTo(stack[k], dy1, stack[k + 1], stack[k + 2], stack[k + 3], 0);
                                dy1 = 0;
                            }
                            stack.Clear();
                        }
                        break;
                    case 30:
                    case 31:
                        {
                            // Alternating curves start vertical (30) or horizontal (31); a fifth
                            // argument of the last curve is its final other-direction delta.
                            bool horizontal = b0 == 31;
                            int k = 0;
                            while (k + 3 < stack.Count)
                            {
                                // Eight values make two plain curves; nine make the second curve
                                // take the ninth as its final delta.
                                double last = stack.Count - k == 5 ? stack[k + 4] : 0;
                                if (horizontal)
                                {
                                    CurveTo(stack[k], 0, stack[k + 1], stack[k + 2], last, stack[k + 3]);
                                }
                                else
                                {
                                    CurveTo(0, stack[k], stack[k + 1], stack[k + 2], stack[k + 3], last);
                                }
                                horizontal = !horizontal;
                                k += 4;
                            }
                            stack.Clear();
                        }
                        break;
                    case 10:
                    case 29:
                        {
                            // The subroutine number is popped; an empty stack gives 0.
                            int index = (int)Pop();
                            byte[] subroutine = b0 == 10 ? font.GetLocalSubr(fontDict, index, true) : font.GetGlobalSubr(index, true);
                            // Nesting stops at 10 levels, and a missing subroutine or the cap just
                            // skips the call. When a subroutine reaches endchar, true passes up
                            // through every level so no caller keeps running.
                            if (subroutine != null && depth < 10 && Execute(subroutine, depth + 1))
                            {
                                return true;
                            }
                        }
                        break;
                    case 11:
                        // return ends only the subroutine; the caller goes on after its call.
                        return false;
                    case 14:
                        // endchar may carry the width first, either alone or in front of the four
                        // accent arguments.
                        ReadWidth(stack.Count == 1 || stack.Count == 5);
                        // Four or more values left mean an accented character; Accent reads the
                        // top four.
                        if (stack.Count >= 4)
                        {
                            Accent();
                        }
                        stack.Clear();
                        return true;
                    case 12:
                        // Two-byte operator: the next byte selects it.
                        Escape(code[i++]);
                        break;
                    default:
                        // Unknown operators drop their arguments.
                        stack.Clear();
                        break;
                }
            }
            // Running off the end without endchar returns false, as return does.
            return false;
        }

        private void Escape(int op)
        {
            // Arithmetic and stack operators return at once and keep the stack; flex operators and
            // unknown codes break out and clear it at the end.
            switch (op)
            {
                case 35:
                    // flex: two curves, then the flex depth.
                    CurveTo(Arg(0), Arg(1), Arg(2), Arg(3), Arg(4), Arg(5));
                    CurveTo(Arg(6), Arg(7), Arg(8), Arg(9), Arg(10), Arg(11));
                    break;
                case 34:
                    {
                        // hflex: both curves start and end flat, and the second's middle dy undoes
                        // the first's, so the end is back at the starting y.
                        double startY = y;
                        CurveTo(Arg(0), 0, Arg(1), Arg(2), Arg(3), 0);
                        CurveTo(Arg(4), 0, Arg(5), startY - y, Arg(6), 0);
                    }
                    break;
                case 36:
                    {
                        // hflex1: the last dy is derived so that the second curve ends at the
                        // starting y.
                        double startY = y;
                        CurveTo(Arg(0), Arg(1), Arg(2), Arg(3), Arg(4), 0);
                        CurveTo(Arg(5), 0, Arg(6), Arg(7), Arg(8), startY - (y + Arg(7)));
                    }
                    break;
                case 37:
                    {
                        // flex1: the larger of the summed x and y movements decides the direction
                        // of the last argument, and the other coordinate returns to its start;
                        // sums dx 100 and dy 5 give a final dx of Arg(10) with y back at startY.
                        double startX = x, startY = y;
                        double dx = Arg(0) + Arg(2) + Arg(4) + Arg(6) + Arg(8);
                        double dy = Arg(1) + Arg(3) + Arg(5) + Arg(7) + Arg(9);
                        CurveTo(Arg(0), Arg(1), Arg(2), Arg(3), Arg(4), Arg(5));
                        if (Math.Abs(dx) > Math.Abs(dy))
                        {
                            CurveTo(Arg(6), Arg(7), Arg(8), Arg(9), Arg(10), startY - (y + Arg(7) + Arg(9)));
                        }
                        else
                        {
                            CurveTo(Arg(6), Arg(7), Arg(8), Arg(9), startX - (x + Arg(6) + Arg(8)), Arg(10));
                        }
                    }
                    break;
                case 3:
                    Binary((a, b) => a != 0 && b != 0 ? 1 : 0);
                    return;
                case 4:
                    Binary((a, b) => a != 0 || b != 0 ? 1 : 0);
                    return;
                case 5:
                    Push(Pop() == 0 ? 1 : 0);
                    return;
                case 9:
                    Push(Math.Abs(Pop()));
                    return;
                case 10:
                    Binary((a, b) => a + b);
                    return;
                case 11:
                    Binary((a, b) => a - b);
                    return;
                case 12:
                    // Division by zero gives 0 instead of infinity.
                    Binary((a, b) => b == 0 ? 0 : a / b);
                    return;
                case 14:
                    Push(-Pop());
                    return;
                case 15:
                    Binary((a, b) => a == b ? 1 : 0);
                    return;
                case 18:
                    Pop();
                    return;
                case 20:
                    {
                        // put: the index is on top and the value under it; an index outside the 32
                        // slots discards the value.
                        int index = (int)Pop();
                        double value = Pop();
                        if (index >= 0 && index < storage.Length)
                        {
                            storage[index] = value;
                        }
                    }
                    return;
                case 21:
                    {
                        int index = (int)Pop();
                        // get: an index out of range pushes 0.
                        Push(index >= 0 && index < storage.Length ? storage[index] : 0);
                    }
                    return;
                case 22:
                    {
                        // ifelse: keeps s1 when v1 <= v2, else s2.
                        double v2 = Pop(), v1 = Pop(), s2 = Pop(), s1 = Pop();
                        Push(v1 <= v2 ? s1 : s2);
                    }
                    return;
                case 23:
                    // Adding double.Epsilon keeps the result above 0 even when NextDouble returns
                    // 0.
                    Push(random.NextDouble() + double.Epsilon);
                    return;
                case 24:
                    Binary((a, b) => a * b);
                    return;
                case 26:
                    Push(Math.Sqrt(Math.Abs(Pop())));
                    return;
                case 27:
                    {
                        double value = Pop();
                        Push(value);
                        Push(value);
                    }
                    return;
                case 28:
                    {
                        double b = Pop(), a = Pop();
                        Push(b);
                        Push(a);
                    }
                    return;
                case 29:
                    {
                        // index: a negative index copies the top and an index past the stack
                        // pushes 0; index 0 copies the value now on top.
                        int index = (int)Pop();
                        if (index < 0)
                        {
                            index = 0;
                        }
                        Push(index < stack.Count ? stack[stack.Count - 1 - index] : 0);
                    }
                    return;
                case 30:
                    {
                        // roll: the top count values move shift places toward the top, wrapping;
                        // [a, b, c] becomes [c, a, b] with shift 1 and [b, c, a] with shift -1.
                        // The double modulo keeps negative shifts in range, and a count of 0 or
                        // beyond the stack does nothing.
                        int shift = (int)Pop();
                        int count = (int)Pop();
                        if (count > 0 && count <= stack.Count)
                        {
                            double[] values = stack.GetRange(stack.Count - count, count).ToArray();
                            for (int k = 0; k < count; k++)
                            {
                                stack[stack.Count - count + (((k + shift) % count) + count) % count] = values[k];
                            }
                        }
                    }
                    return;
            }
            // Path operators and unknown escapes leave the stack empty.
            stack.Clear();
        }

        /// <summary>
        /// endchar with four arguments: the base and accent characters of the standard encoding,
        /// the accent moved by adx, ady.
        /// </summary>
        private void Accent()
        {
            // All four values are read before Run, which clears the stack.
            int accentCode = (int)stack[stack.Count - 1];
            int baseCode = (int)stack[stack.Count - 2];
            double ady = stack[stack.Count - 3];
            double adx = stack[stack.Count - 4];
            int baseGlyph = font.GetStandardEncodingGlyph(baseCode);
            int accentGlyph = font.GetStandardEncodingGlyph(accentCode);
            if (baseGlyph >= 0)
            {
                // The base is drawn at the origin and the accent at adx, ady, both into the same
                // path; the accent's first moveto closes the base's last contour.
                Run(baseGlyph, 0, 0);
            }
            if (accentGlyph >= 0)
            {
                Run(accentGlyph, adx, ady);
            }
        }

        private void ReadWidth(bool hasWidth)
        {
            // The first stack-clearing operator may carry the glyph width before its arguments.
            if (!widthRead && hasWidth && stack.Count > 0)
            {
                // The width is the bottom of the stack, so it is removed from the front and the
                // real arguments shift to index 0.
                stack.RemoveAt(0);
            }
            widthRead = true;
        }

        private double Arg(int index)
        {
            // A missing argument reads as 0, so a short operand list draws with zero deltas.
            return index < stack.Count ? stack[index] : 0;
        }

        private double Pop()
        {
            // Popping an empty stack gives 0 instead of throwing.
            if (stack.Count == 0)
            {
                return 0;
            }
            double value = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            return value;
        }

        private void Push(double value)
        {
            stack.Add(value);
        }

        private void Binary(Func<double, double, double> operation)
        {
            // b is the top and a the value below it, so sub and div work in push order: pushing 5
            // then 2 and subtracting gives 3.
            double b = Pop(), a = Pop();
            Push(operation(a, b));
        }

        private void MoveTo(double nx, double ny)
        {
            // A moveto closes the contour in progress first, because charstrings leave contours
            // open.
            if (open)
            {
                path.ClosePath();
            }
            x = nx;
            y = ny;
            path.MoveTo(x, y);
            open = true;
        }

        private void LineTo(double nx, double ny)
        {
            x = nx;
            y = ny;
            path.LineTo(x, y);
        }

        /// <summary>
        /// A curve given as three relative control steps.
        /// </summary>
        private void CurveTo(double dx1, double dy1, double dx2, double dy2, double dx3, double dy3)
        {
            // Each control point is relative to the previous one, not to the start: deltas (10,0),
            // (10,10), (0,10) from (0,0) give (10,0), (20,10), (20,20).
            double x1 = x + dx1, y1 = y + dy1;
            double x2 = x1 + dx2, y2 = y1 + dy2;
            x = x2 + dx3;
            y = y2 + dy3;
            path.CurveTo(x1, y1, x2, y2, x, y);
        }
    }
}
