/*
 * Splits a PDF byte stream into tokens. ReadToken reads bytes, skips whitespace and comments, and
 * dispatches on the first token byte to ReadName, ReadLiteralString, ReadHexString or ReadNumber.
 * Each of these fills a caller-supplied buffer and returns how many bytes it stored. The only
 * shared state is the stream position: each reader consumes its token's bytes, and where it needed
 * one byte of look-ahead to find the end, it seeks back one byte so the next call starts on that
 * byte. Bare words are read with ReadName and then classified by KeywordTokenType. No reader grows
 * the buffer; reading stops once it is full.
 */
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard {
    internal class PdfLexer {
        /// <summary>
        /// Every method reads from and repositions this stream, so the position after one call is
        /// where the next token starts.
        /// </summary>
        private PdfStream stream;

        internal PdfLexer(PdfStream stream) {
            this.stream = stream;
        }

        /// <summary>
        /// Accepts only ASCII '0'-'9', 'A'-'F' and 'a'-'f'. The value -1 and every other value give
        /// false, so a ReadByte end-of-stream result can be passed straight in.
        /// </summary>
        internal static bool IsHexDigit(int ch) {
            return ch >= 0x30 && ch <= 0x39
                || ch >= 0x41 && ch <= 0x46
                || ch >= 0x61 && ch <= 0x66;
        }

        /// <summary>
        /// Returns the value of one hex digit, so 'B' and 'b' both give 11. Any non-hex byte gives
        /// 0, so callers must check IsHexDigit first if 0 would be ambiguous.
        /// </summary>
        internal static int HexDigitValue(int ch) {
            if (ch >= 0x30 && ch <= 0x39) {
                return ch - 0x30;
            }

            if (ch >= 0x41 && ch <= 0x46) {
                // For example 'C' is 0x43, so 0x43 - 0x41 + 10 = 12.
                return ch - 0x41 + 10;
            }

            if (ch >= 0x61 && ch <= 0x66) {
                return ch - 0x61 + 10;
            }

            return 0;
        }

        /// <summary>
        /// Maps a word read by ReadName to its keyword token by an exact, case-sensitive comparison
        /// of length and bytes, switching on the first byte to narrow the candidates. Only the
        /// first length bytes are examined, so stale bytes past length from an earlier token do not
        /// matter. Anything else, including length 0 or 'True', gives PdfTokenType.Keyword.
        /// </summary>
        internal static PdfTokenType KeywordTokenType(byte[] buffer, int length) {
            if (length > 0) {
                switch (buffer[0]) {
                    case (byte)'R':
                        if (length == 1 && buffer[0] == 'R') {
                            return PdfTokenType.Reference;
                        }
                        break;
                    case (byte)'t':
                        if (length == 4 && buffer[0] == 't' && buffer[1] == 'r' && buffer[2] == 'u' && buffer[3] == 'e') {
                            return PdfTokenType.True;
                        }
                        if (length == 7 && buffer[0] == 't' && buffer[1] == 'r' && buffer[2] == 'a' && buffer[3] == 'i' && buffer[4] == 'l' && buffer[5] == 'e' && buffer[6] == 'r') {
                            return PdfTokenType.Trailer;
                        }
                        break;
                    case (byte)'f':
                        if (length == 5 && buffer[0] == 'f' && buffer[1] == 'a' && buffer[2] == 'l' && buffer[3] == 's' && buffer[4] == 'e') {
                            return PdfTokenType.False;
                        }
                        break;
                    case (byte)'n':
                        if (length == 4 && buffer[0] == 'n' && buffer[1] == 'u' && buffer[2] == 'l' && buffer[3] == 'l') {
                            return PdfTokenType.Null;
                        }
                        break;
                    case (byte)'o':
                        if (length == 3 && buffer[0] == 'o' && buffer[1] == 'b' && buffer[2] == 'j') {
                            return PdfTokenType.Obj;
                        }
                        break;
                    case (byte)'e':
                        if (length == 6 && buffer[0] == 'e' && buffer[1] == 'n' && buffer[2] == 'd' && buffer[3] == 'o' && buffer[4] == 'b' && buffer[5] == 'j') {
                            return PdfTokenType.EndObj;
                        }
                        // 'endobj' and 'endstream' share the first byte and are told apart by
                        // length, 6 versus 9.
                        if (length == 9 && buffer[0] == 'e' && buffer[1] == 'n' && buffer[2] == 'd' && buffer[3] == 's' && buffer[4] == 't' && buffer[5] == 'r' && buffer[6] == 'e' && buffer[7] == 'a' && buffer[8] == 'm') {
                            return PdfTokenType.EndStream;
                        }
                        break;
                    case (byte)'s':
                        if (length == 6 && buffer[0] == 's' && buffer[1] == 't' && buffer[2] == 'r' && buffer[3] == 'e' && buffer[4] == 'a' && buffer[5] == 'm') {
                            return PdfTokenType.Stream;
                        }
                        // 'stream' and 'startxref' are likewise told apart by length, 6 versus 9.
                        if (length == 9 && buffer[0] == 's' && buffer[1] == 't' && buffer[2] == 'a' && buffer[3] == 'r' && buffer[4] == 't' && buffer[5] == 'x' && buffer[6] == 'r' && buffer[7] == 'e' && buffer[8] == 'f') {
                            return PdfTokenType.StartXref;
                        }
                        break;
                    case (byte)'x':
                        if (length == 4 && buffer[0] == 'x' && buffer[1] == 'r' && buffer[2] == 'e' && buffer[3] == 'f') {
                            return PdfTokenType.Xref;
                        }
                        break;
                }
            }
            // Reached for every word that matched no case above, and for an empty buffer.
            return PdfTokenType.Keyword;
        }

        /// <summary>
        /// Skips every byte PdfSyntaxHelper.CloseBitmap accepts, then steps back one byte so the first
        /// byte it rejects is read again. At end of stream nothing was read, so there is no step
        /// back.
        /// </summary>
        internal void SkipWhitespace() {
            bool continueLoop;
            int ch;
            // The loop body runs at least once, so the byte under the cursor is always consumed
            // before it is tested.
            do {
                ch = stream.ReadByte();
                continueLoop = PdfSyntaxHelper.IsWhiteSpace(ch);
            } while (continueLoop);
            if (ch != -1) {
                stream.Seek(-1, System.IO.SeekOrigin.Current);
            }
        }

        /// <summary>
        /// Consumes bytes up to and including the first LF or CR, or up to end of stream. ch starts
        /// at 0 so the loop is entered. For a CR LF pair only the CR is consumed; the LF is left
        /// for the next read, which treats it as whitespace.
        /// </summary>
        internal void SkipLine() {
            int ch = 0;
            while ((ch != 10) && (ch != 13) && (ch != -1)) {
                ch = stream.ReadByte();
            }
        }

        /// <summary>
        /// Reads a numeric token into buffer and returns its length, setting tokenType to Real once
        /// a '.' is seen and to Integer otherwise. It works in three phases: the first byte, then
        /// the integer loop while hasData, then the fraction loop while hasRadixPoint. Example:
        /// '-12.5 ' stores '-', '1' and '2' in the integer loop, and the '.' hands over to the
        /// fraction loop. That loop stores '5' and seeks back onto the space, giving 5 bytes. The
        /// bytes are not converted here.
        /// </summary>
        internal int ReadNumber(byte[] buffer, out PdfTokenType tokenType) {
            bool hasRadixPoint = false;
            bool hasData = false;

            var length = 0;

            // Integer is the default and stays in place when no '.' is read.
            tokenType = PdfTokenType.Integer;

            int ch = stream.ReadByte();
            if (ch != -1) {
                switch (ch) {
                    // A leading '.' skips the integer loop and goes straight to the fraction loop,
                    // so '.5' gives Real with the bytes '.5'.
                    case (byte)'.':
                        buffer[length++] = (byte)ch;
                        hasRadixPoint = true;
                        tokenType = PdfTokenType.Real;
                        break;
                    case (byte)'+':
                    case (byte)'-':
                    case (byte)'0':
                    case (byte)'1':
                    case (byte)'2':
                    case (byte)'3':
                    case (byte)'4':
                    case (byte)'5':
                    case (byte)'6':
                    case (byte)'7':
                    case (byte)'8':
                    case (byte)'9':
                        buffer[length++] = (byte)ch;
                        hasData = true;
                        break;
                    default:
                        // A byte that cannot start a number is put back so the stream is
                        // unchanged. The method then returns 0 with tokenType Integer, as it also
                        // does at end of stream.
                        stream.Seek(-1, System.IO.SeekOrigin.Current);
                        break;
                }
            }

            if (hasData) {
                var eolLoop = false;
                // The loop condition stops at buffer capacity without putting anything back, so a
                // digit run longer than the buffer leaves its remaining bytes for the next read.
                while (length < buffer.Length) {
                    ch = stream.ReadByte();
                    if (ch != -1) {
                        switch (ch) {
                            // The '.' is stored and this loop ends; the fraction loop below takes
                            // over because hasRadixPoint is now set.
                            case (byte)'.':
                                hasRadixPoint = true;
                                buffer[length++] = (byte)ch;
                                tokenType = PdfTokenType.Real;
                                eolLoop = true;
                                break;
                            case (byte)'+':
                            case (byte)'-':
                            case (byte)'0':
                            case (byte)'1':
                            case (byte)'2':
                            case (byte)'3':
                            case (byte)'4':
                            case (byte)'5':
                            case (byte)'6':
                            case (byte)'7':
                            case (byte)'8':
                            case (byte)'9':
                                buffer[length++] = (byte)ch;
                                break;
                            default:
                                // Any other byte ends the number and is put back so the next token
                                // starts on it.
                                stream.Seek(-1, System.IO.SeekOrigin.Current);
                                eolLoop = true;
                                break;
                        }
                    }
                    else {
                        eolLoop = true;
                    }
                    if (eolLoop) {
                        break;
                    }
                }
            }

            if (hasRadixPoint) {
                bool eolLoop = false;
                while (length < buffer.Length) {
                    ch = stream.ReadByte();
                    if (ch != -1) {
                        switch (ch) {
                            // A '-' in the fraction is consumed and dropped without ending the
                            // number. For example, '1.-5' yields the bytes '1.5'.
                            case (byte)'-':
                                break;
                            case (byte)'0':
                            case (byte)'1':
                            case (byte)'2':
                            case (byte)'3':
                            case (byte)'4':
                            case (byte)'5':
                            case (byte)'6':
                            case (byte)'7':
                            case (byte)'8':
                            case (byte)'9':
                                buffer[length++] = (byte)ch;
                                break;
                            default:
                                // As in the integer loop, the terminating byte is put back for the
                                // next token.
                                stream.Seek(-1, System.IO.SeekOrigin.Current);
                                eolLoop = true;
                                break;
                        }
                    }
                    else {
                        eolLoop = true;
                    }
                    if (eolLoop) {
                        break;
                    }
                }
            }
            return length;
        }

        /// <summary>
        /// Reads a name after ReadToken has consumed its leading '/'. It stops before the next
        /// whitespace, '%' or delimiter, which is put back, and decodes #xx escapes into single
        /// bytes. Returns the number of bytes stored; end of stream simply ends the name. Example:
        /// 'A#20B' stores 'A', 0x20 and 'B' for a length of 3.
        /// </summary>
        internal int ReadName(byte[] buffer) {
            bool eolLoop = false;
            var length = 0;
            while (length < buffer.Length) {
                var ch = stream.ReadByte();
                switch (ch) {
                    case -1:
                        eolLoop = true;
                        break;
                    // The whitespace set here is NUL, tab, LF, FF, CR and space. The terminator is
                    // put back so the following read sees it.
                    case 0x00:
                    case 0x09:
                    case 0xA:
                    case 0xC:
                    case 0xD:
                    case 0x20:
                        stream.Seek(-1, System.IO.SeekOrigin.Current);
                        eolLoop = true;
                        break;
                    // '%' starts a comment, so it ends the name and is left for ReadToken's
                    // comment handling.
                    case 0x25:
                        stream.Seek(-1, System.IO.SeekOrigin.Current);
                        eolLoop = true;
                        break;
                    // The delimiters are ( ) / < > [ ] { }. Putting back '/' makes '/A/B' read as
                    // two separate names.
                    case 0x28:
                    case 0x29:
                    case 0x2F:
                    case 0x3C:
                    case 0x3E:
                    case 0x5B:
                    case 0x5D:
                    case 0x7B:
                    case 0x7D:
                        stream.Seek(-1, System.IO.SeekOrigin.Current);
                        eolLoop = true;
                        break;
                    case 0x23:
                        // '#' starts a two-digit hex escape. high holds the first digit already
                        // shifted into the upper nibble; for example, '#4' gives 4 << 4 = 64.
                        var hasHighDigit = true;
                        int high = -1;
                        var first = stream.ReadByte();
                        switch (first) {
                            case '0':
                            case '1':
                            case '2':
                            case '3':
                            case '4':
                            case '5':
                            case '6':
                            case '7':
                            case '8':
                            case '9':
                                high = ((first - 0x30) << 4);
                                break;
                            case 'a':
                            case 'b':
                            case 'c':
                            case 'd':
                            case 'e':
                            case 'f':
                                high = ((first - 0x61 + 10) << 4);
                                break;
                            case 'A':
                            case 'B':
                            case 'C':
                            case 'D':
                            case 'E':
                            case 'F':
                                high = ((first - 0x41 + 10) << 4);
                                break;
                            case -1:
                                Append(buffer, ref length, 0x23);
                                Append(buffer, ref length, (byte)first);
                                eolLoop = true;
                                break;
                            default:
                                // A non-hex byte after '#' is kept literally along with the '#',
                                // and no second digit is read. The loop then continues normally,
                                // so '#zA' stores '#', 'z' and 'A'.
                                Append(buffer, ref length, 0x23);
                                Append(buffer, ref length, (byte)first);
                                hasHighDigit = false;
                                break;
                        }
                        if (!eolLoop) {
                            if (hasHighDigit) {
                                // The second digit supplies the low nibble, using the same digit
                                // ranges as the first.
                                int low = -1;
                                var second = stream.ReadByte();
                                switch (second) {
                                    case '0':
                                    case '1':
                                    case '2':
                                    case '3':
                                    case '4':
                                    case '5':
                                    case '6':
                                    case '7':
                                    case '8':
                                    case '9':
                                        low = second - 0x30;
                                        break;
                                    case 'a':
                                    case 'b':
                                    case 'c':
                                    case 'd':
                                    case 'e':
                                    case 'f':
                                        low = second - 0x61 + 10;
                                        break;
                                    case 'A':
                                    case 'B':
                                    case 'C':
                                    case 'D':
                                    case 'E':
                                    case 'F':
                                        low = second - 0x41 + 10;
                                        break;
                                    case -1:
                                        Append(buffer, ref length, 0x23);
                                        Append(buffer, ref length, (byte)first);
                                        eolLoop = true;
                                        break;
                                    default:
                                        // A non-hex second digit keeps all three bytes literally,
                                        // so '#4z' stores '#', '4' and 'z'.
                                        Append(buffer, ref length, 0x23);
                                        Append(buffer, ref length, (byte)first);
                                        Append(buffer, ref length, (byte)second);
                                        break;
                                }
                                if (!eolLoop) {
                                    // With both digits valid, the stored byte is high + low; for
                                    // example, '#41' gives 64 + 1 = 65.
                                    if ((high != -1) && (low != -1)) {
                                        Append(buffer, ref length, (byte)(high + low));
                                    }
                                }
                            }
                        }
                        break;
                    default:
                        // The while condition has already checked that there is room for this
                        // plain byte.
                        buffer[length++] = (byte)ch;
                        eolLoop = false;
                        break;
                }
                if (eolLoop) {
                    break;
                }
            }
            return length;
        }

        /// <summary>
        /// Bounds-checked write used by the escape paths, which can add up to three bytes in one
        /// pass of ReadName's loop. Bytes that do not fit are dropped without any error.
        /// </summary>
        private static void Append(byte[] buffer, ref int length, byte value) {
            if (length < buffer.Length) {
                buffer[length++] = value;
            }
        }

        /// <summary>
        /// Reads a ( ) string after the opening '(' has been consumed, decoding escapes, and
        /// returns the decoded length. bracketLevel starts at 1 for that '(' and counts unescaped
        /// nested parentheses, which are kept in the output. Only the ')' that brings it to 0 ends
        /// the string, and that byte is not stored. Example: 'a(b)c)' stores 'a(b)c', length 5. The
        /// loop is ended by setting length to buffer.Length, which is why the result is carried
        /// separately in resultLength.
        /// </summary>
        internal int ReadLiteralString(byte[] buffer) {
            var length = 0;
            var resultLength = 0;
            var bracketLevel = 1;
            var value = 0;
            int ch;

            while (length < buffer.Length) {
                ch = stream.ReadByte();
                switch (ch) {
                    // End of stream before the closing ')' returns what was read so far.
                    case -1:
                        resultLength = length;
                        length = buffer.Length;
                        continue;
                    case (byte)')':
                        bracketLevel--;
                        if (bracketLevel == 0) {
                            resultLength = length;
                            length = buffer.Length;
                        }
                        else {
                            buffer[length++] = (byte)ch;
                        }
                        continue;
                    case (byte)'(':
                        bracketLevel++;
                        buffer[length++] = (byte)ch;
                        continue;
                    case (byte)'\\':
                        // The byte after a backslash selects the escape; end of stream here ends
                        // the string like an unescaped end of stream.
                        ch = stream.ReadByte();
                        switch (ch) {
                            case -1:
                                resultLength = length;
                                length = buffer.Length;
                                continue;
                            // A backslash followed by LF, CR or CR LF is a line continuation and
                            // stores nothing.
                            case 10:
                                continue;
                            case 13:
                                // After a CR, an LF is swallowed as part of the same line break;
                                // any other byte is put back.
                                ch = stream.ReadByte();
                                if (ch == 10 || ch == -1) {
                                    continue;
                                }
                                else {
                                    stream.Seek(-1, System.IO.SeekOrigin.Current);
                                }
                                continue;
                            // Named escapes store their control or punctuation byte, so '\n'
                            // stores 10 and '\(' stores 40 without changing bracketLevel.
                            case 'n':
                                buffer[length++] = 10;
                                continue;
                            case 'r':
                                buffer[length++] = 13;
                                continue;
                            case 't':
                                buffer[length++] = 9;
                                continue;
                            case 'b':
                                buffer[length++] = 8;
                                continue;
                            case 'f':
                                buffer[length++] = 12;
                                continue;
                            case '(':
                                buffer[length++] = 40;
                                continue;
                            case ')':
                                buffer[length++] = 41;
                                continue;
                            case '\\':
                                buffer[length++] = 92;
                                continue;
                            case '0':
                            case '1':
                            case '2':
                            case '3':
                            case '4':
                            case '5':
                            case '6':
                            case '7':
                            case '8':
                            case '9':
                                // Octal escape of one to three digits, where each further digit
                                // shifts value left by 3 bits. Example: '\101' gives (1 << 3) + 0
                                // = 8, then (8 << 3) + 1 = 65. The byte after the last digit is
                                // put back unless the stream has ended. The cast keeps only the
                                // low 8 bits, so '\777' = 511 becomes 255.
                                value = ch - 48;
                                ch = stream.ReadByte();
                                if (ch >= '0' && ch <= '9') {
                                    value = (value << 3) + (ch - 48);
                                    ch = stream.ReadByte();
                                    if (ch >= '0' && ch <= '9') {
                                        value = (value << 3) + (ch - 48);
                                    }
                                    else if (ch != -1) {
                                        stream.Seek(-1, System.IO.SeekOrigin.Current);
                                    }
                                }
                                else if (ch != -1) {
                                    stream.Seek(-1, System.IO.SeekOrigin.Current);
                                }
                                buffer[length++] = (byte)value;
                                continue;
                            default:
                                // A backslash before any other byte is dropped and that byte is
                                // stored as is.
                                buffer[length++] = (byte)ch;
                                continue;
                        }
                    default:
                        // Ordinary bytes, including raw line breaks, are stored unchanged.
                        buffer[length++] = (byte)ch;
                        continue;
                }
            }
            return resultLength;
        }

        /// <summary>
        /// Reads a &lt;...&gt; string after the '&lt;' has been consumed. Whitespace is skipped,
        /// each pair of hex digits becomes one byte, and '&gt;' or end of stream ends the string.
        /// isHalfByte records whether a first digit is waiting in twoDigets. Example: '4 8 6 9&gt;'
        /// yields 0x48 and 0x69 and returns 2.
        /// </summary>
        internal int ReadHexString(byte[] buffer) {
            var length = 0;
            var resultLength = 0;
            var isHalfByte = false;
            var twoDigets = 0;

            while (length < buffer.Length) {
                var ch = stream.ReadByte();
                // Bytes that match no case, such as 'G', fall out of the switch without being
                // stored, and the while loop reads on.
                switch (ch) {
                    case 0x00:
                    case 0x09:
                    case 0x0A:
                    case 0x0B:
                    case 0x0C:
                    case 0x0D:
                    case 0x20:
                        continue;
                    case 0x30:
                    case 0x31:
                    case 0x32:
                    case 0x33:
                    case 0x34:
                    case 0x35:
                    case 0x36:
                    case 0x37:
                    case 0x38:
                    case 0x39:
                    case 0x41:
                    case 0x42:
                    case 0x43:
                    case 0x44:
                    case 0x45:
                    case 0x46:
                    case 0x61:
                    case 0x62:
                    case 0x63:
                    case 0x64:
                    case 0x65:
                    case 0x66:
                        if (isHalfByte) {
                            // Multiplying by 16 places the first digit in the high nibble: '4'
                            // then '1' gives 4 * 16 + 1 = 65.
                            buffer[length] = (byte)(twoDigets * 16 + HexDigitValue(ch));
                            length++;
                        }
                        else {
                            twoDigets = HexDigitValue(ch);
                        }
                        isHalfByte = !isHalfByte;
                        continue;
                    case -1:
                    case (byte)'>':
                        // The '>' is consumed, so the next token starts after it; setting length
                        // to buffer.Length ends the loop.
                        resultLength = length;
                        length = buffer.Length;
                        continue;
                }
            }
            return resultLength;
        }

        /// <summary>
        /// Reads the next token into buffer, sets tokenType and returns the byte count of its
        /// value. Structural tokens such as '[' or '&lt;&lt;' return 0 and store nothing.
        /// Whitespace and comments are consumed inside this loop until a token byte is found. At
        /// end of stream it returns EndOfFile with a length of 0. A stray ')', or a '&gt;' not
        /// followed by a second '&gt;', gives Invalid and -1.
        /// </summary>
        internal int ReadToken(byte[] buffer, out PdfTokenType tokenType) {
            var valueLength = 0;
            var ch = 0;
            var hasNext = true;

            while (hasNext) {
                ch = stream.ReadByte();
                switch (ch) {
                    case -1:
                        tokenType = PdfTokenType.EndOfFile;
                        return valueLength;
                    case 0x00:
                    case 0x09:
                    case 0x0A:
                    case 0x0C:
                    case 0x0D:
                    case 0x20:
                        // The first whitespace byte is already consumed; SkipWhitespace eats the
                        // rest and leaves the next non-whitespace byte unread.
                        SkipWhitespace();
                        continue;
                    case (byte)'%':
                        // '%' starts a comment that runs to the end of the line, and the loop then
                        // looks for a token again.
                        SkipLine();
                        continue;
                    case (byte)'/':
                        valueLength = ReadName(buffer);
                        tokenType = PdfTokenType.Name;
                        return valueLength;
                    case (byte)'(':
                        valueLength = ReadLiteralString(buffer);
                        tokenType = PdfTokenType.String;
                        return valueLength;
                    case (byte)')':
                        tokenType = PdfTokenType.Invalid;
                        hasNext = false;
                        break;
                    case (byte)'<':
                        // One byte of look-ahead decides between '<<' and a hex string. For a hex
                        // string that byte is put back so ReadHexString sees it as its first
                        // digit.
                        ch = stream.ReadByte();
                        if (ch == (byte)'<') {
                            tokenType = PdfTokenType.DictionaryStart;
                        }
                        else {
                            stream.Seek(-1, System.IO.SeekOrigin.Current);
                            valueLength = ReadHexString(buffer);
                            tokenType = PdfTokenType.String;
                        }

                        return valueLength;
                    case (byte)'>':
                        ch = stream.ReadByte();
                        if (ch == (byte)'>') {
                            tokenType = PdfTokenType.DictionaryEnd;
                            return valueLength;
                        }
                        else {
                            // The byte after the single '>' has already been consumed and is not
                            // put back.
                            tokenType = PdfTokenType.Invalid;
                            hasNext = false;
                        }
                        break;
                    case (byte)'[':
                        tokenType = PdfTokenType.ArrayStart;
                        return valueLength;
                    case (byte)']':
                        tokenType = PdfTokenType.ArrayEnd;
                        return valueLength;
                    case (byte)'{':
                        tokenType = PdfTokenType.ProcedureStart;
                        return valueLength;
                    case (byte)'}':
                        tokenType = PdfTokenType.ProcedureEnd;
                        return valueLength;
                    case (byte)'.':
                    case (byte)'+':
                    case (byte)'-':
                    case (byte)'0':
                    case (byte)'1':
                    case (byte)'2':
                    case (byte)'3':
                    case (byte)'4':
                    case (byte)'5':
                    case (byte)'6':
                    case (byte)'7':
                    case (byte)'8':
                    case (byte)'9':
                        // The number byte is put back so ReadNumber sees the sign, digit or '.'
                        // again and sets tokenType itself.
                        stream.Seek(-1, System.IO.SeekOrigin.Current);
                        valueLength = ReadNumber(buffer, out tokenType);
                        return valueLength;
                    default:
                        // Any other byte starts a bare word. It is put back and read under
                        // ReadName's stopping rules, then classified, so 'obj' gives Obj and 'foo'
                        // gives Keyword.
                        stream.Seek(-1, System.IO.SeekOrigin.Current);
                        valueLength = ReadName(buffer);
                        tokenType = KeywordTokenType(buffer, valueLength);
                        return valueLength;
                }
            }
            // Reached only through the two cases that clear hasNext, a stray ')' or a single '>'.
            tokenType = PdfTokenType.Invalid;
            return -1;
        }
    }
}
