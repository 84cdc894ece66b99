/*
 * Splits the bytes of a PdfStream into PDF lexical tokens. ReadToken is the entry point: it skips
 * whitespace and comments, then picks ReadName, ReadLiteralString, ReadHexString or ReadNumber
 * from the first byte; each fills a caller-supplied buffer and returns the bytes written, and the
 * type comes back through an out parameter. The readers share the stream position, and when one
 * reads a byte that ends its token without belonging to it, it seeks back one so the next call
 * sees it. Bare words are read like names and classified by GetKeywordType.
 */
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.NetStandard;
using System;
namespace Mivoza.Pdf.Render.NetStandard
{
	/// <summary>
	/// Summary description for Tokenizer.
	/// </summary>
	internal class Tokenizer
	{
		/// <summary>
		/// Every reader advances this shared position, so tokens come out strictly in stream order.
		/// </summary>
		PdfStream stream;

		internal Tokenizer(PdfStream stream)
		{
			this.stream = stream;
		}

		internal static bool IsHexDigit(int value)
		{
			return (value >= '0' && value <= '9') || (value >= 'A' && value <= 'F') || (value >= 'a' && value <= 'f');
		}

		/// <summary>
		/// Converts an ASCII hex digit to 0 to 15; any other value yields 0, and ReadHexString only
		/// passes bytes it has already matched as hex digits.
		/// </summary>
		internal static int HexValue(int value)
		{
			if (value >= '0' && value <= '9')
			{
				return value - '0';
			}

			if (value >= 'A' && value <= 'F')
			{
				return (value - 'A') + 10;
			}

			if (value >= 'a' && value <= 'f')
			{
				return (value - 'a') + 10;
			}

			return 0;
		}

		/// <summary>
		/// Writes only while there is room; a byte that does not fit is dropped and the index stays
		/// put.
		/// </summary>
		private static void AppendByte(byte[] buffer, ref int currentIndex, byte value)
		{
			if (currentIndex < buffer.Length)
			{
				buffer[currentIndex++] = value;
			}
		}

        /// <summary>
        /// Matches the word against fixed PDF keywords by exact length and bytes, dispatching on
        /// the first byte: "endobj" with length 6 gives EndObj, while "trueX" with length 5, an
        /// empty word or any unknown word gives Keyword.
        /// </summary>
        internal static PdfTokenType GetKeywordType(byte[] buffer, int length)
		{
		
				if (length > 0)
				{
					int a = buffer[0];
					if (a == 'R' && length == 1 && buffer[0] == 'R')
					{
                        return PdfTokenType.Reference;
					}
					else if (a == 't')
					{
						 if (length == 4 && buffer[0] == 't' && buffer[1] == 'r' && buffer[2] == 'u' && buffer[3] == 'e')
						{
                            return PdfTokenType.True;
						}
						else if (length == 7 && buffer[0] == 't' && buffer[1] == 'r' && buffer[2] == 'a' && buffer[3] == 'i' &&
							buffer[4] == 'l' && buffer[5] == 'e' && buffer[6] == 'r')
						{
                            return PdfTokenType.Trailer;
						}
					}
					else if (a == 'f' && length == 5 && buffer[0] == 'f' && buffer[1] == 'a' && buffer[2] == 'l' && buffer[3] == 's' && buffer[4] == 'e')
					{
                        return PdfTokenType.False;
					}
					else if (a == 'n' && length == 4 && buffer[0] == 'n' && buffer[1] == 'u' && buffer[2] == 'l' && buffer[3] == 'l')
					{
                        return PdfTokenType.Null;
					}
					else if (a == 'o' && length == 3 && buffer[0] == 'o' && buffer[1] == 'b' && buffer[2] == 'j')
					{
                        return PdfTokenType.Obj;
					}
					else if (a == 'e')
					{
						if (length == 6 && buffer[0] == 'e' && buffer[1] == 'n' && buffer[2] == 'd' && buffer[3] == 'o' && buffer[4] == 'b' && buffer[5] == 'j')
						{
                            return PdfTokenType.EndObj;
						}
						else if (length == 9 && buffer[0] == 'e' && buffer[1] == 'n' && buffer[2] == 'd' && buffer[3] == 's' &&
							buffer[4] == 't' && buffer[5] == 'r' && buffer[6] == 'e' && buffer[7] == 'a' && buffer[8] == 'm')
						{
                            return PdfTokenType.EndStream;
						}
					}
					else if (a == 's')
					{
						if (length == 6 && buffer[0] == 's' && buffer[1] == 't' && buffer[2] == 'r' && buffer[3] == 'e' && buffer[4] == 'a' && buffer[5] == 'm')
						{
							return PdfTokenType.Stream;
						}
						else if (length == 9 && buffer[0] == 's' && buffer[1] == 't' && buffer[2] == 'a' && buffer[3] == 'r' &&
							buffer[4] == 't' && buffer[5] == 'x' && buffer[6] == 'r' && buffer[7] == 'e' && buffer[8] == 'f')
						{
                            return PdfTokenType.StartXref;
						}
					}
					else if (a == 'x' && length == 4 && buffer[0] == 'x' && buffer[1] == 'r' && buffer[2] == 'e' && buffer[3] == 'f')
					{
						return PdfTokenType.Xref;
					}
				}
				return PdfTokenType.Keyword;
			}

		/// <summary>
		/// Consumes the run of PDF whitespace, then steps back over the first other byte so it is
		/// read next; at end of stream there is nothing to step back over.
		/// </summary>
		internal void SkipWhiteSpace()
		{
			int a;
			bool skipComment;
			do
			{
				a = this.stream.ReadByte();
				skipComment = ParserUtils.IsWhiteSpace(a);
			} while (skipComment);

			if (a != -1)
			{
                this.stream.Seek(-1, SeekOrigin.Current);
			}
		}

		/// <summary>
		/// Reads through the end of line, consuming the first CR or LF; for a CR LF pair the LF is
		/// left and is skipped as whitespace by the next ReadToken call.
		/// </summary>
		internal void SkipComment()
		{
			int a;

			do
			{
				a = this.stream.ReadByte();
			} while (a != 10 && a != 13 && a != -1);
		}

        /// <summary>
        /// Reads an optional sign and integer digits, then a '.' and fraction digits; the type
        /// becomes Real once a '.' is seen. Signs are kept wherever they appear in the integer
        /// part, while '-' in the fraction is skipped. For "-3.25 ", '-', '3' and '.' are stored,
        /// the type turns Real, '2' and '5' follow, the space is pushed back, and 5 is returned.
        /// </summary>
        internal int ReadNumber(byte[] buffer, out PdfTokenType tokenType)
		{
			int currentIndex = 0;

            tokenType = PdfTokenType.Integer;

			bool dotFound = false;
			bool numberFound = false;
			int data = this.stream.ReadByte();

			if (data != -1)
			{
				if (data == '.')
				{
					buffer[currentIndex++] = (byte)data;
					tokenType = PdfTokenType.Real;
					dotFound = true;
				}
				else if (data == '+' || data == '-' || (data >= '0' && data <= '9'))
				{
					buffer[currentIndex++] = (byte)data;
					numberFound = true;
				}
				else
				{
					// Not the start of a number: the byte is pushed back and 0 is returned with
					// type Integer.
					this.stream.Seek(-1, SeekOrigin.Current);
				}
			}

			if (numberFound)
			{
				bool doLoop = false;

				while (currentIndex < buffer.Length)
				{
					data = this.stream.ReadByte();
					if (data != -1)
					{
						if (data == '.')
						{
							buffer[currentIndex++] = (byte)data;
							tokenType = PdfTokenType.Real;
							dotFound = true;
							// The '.' ends the integer part; the fraction loop below carries on
							// from here.
							doLoop = true;
						}
						else if (data == '+' || data == '-')
						{
							buffer[currentIndex++] = (byte)data;
						}
						else if (data >= '0' && data <= '9')
						{
							buffer[currentIndex++] = (byte)data;
						}
						else
						{
							this.stream.Seek(-1, SeekOrigin.Current);
							doLoop = true;
						}
					}
					else
					{
						doLoop = true;
					}

					if (doLoop)
					{
						break;
					}
				}
			}

			if (dotFound)
			{
				bool doLoop = false;

				while (currentIndex < buffer.Length)
				{
					data = this.stream.ReadByte();
					if (data != -1)
					{
						if (data == '-')
						{
							continue;
						}
						else if (data >= '0' && data <= '9')
						{
							buffer[currentIndex++] = (byte)data;
						}
						else
						{
							this.stream.Seek(-1, SeekOrigin.Current);
							doLoop = true;
						}
					}
					else
					{
						doLoop = true;
					}

					if (doLoop)
					{
						break;
					}
				}
			}

			return currentIndex;
		}

		/// <summary>
		/// Reads name bytes after the leading '/' (or a bare keyword) until whitespace, '%' or a
		/// delimiter, which is pushed back, or until the buffer fills or the stream ends; #XX
		/// sequences decode to one byte. Returns the byte count.
		/// </summary>
		internal int ReadName(byte[] buffer)
		{
			int currentIndex = 0;

			bool okToLoop = false;
			while (currentIndex < buffer.Length)
			{
				int data = this.stream.ReadByte();

				switch (data)
				{
					case -1:
						okToLoop = true;
						break;

                    case 0x00:
                    case 0x09:
                    case 0x0c:
                    case 0x0a:
                    case 0x0d:
                    case 0x20:
					case '%':
					case '/':
					case '<':
					case '>':
					case '[':
					case ']':
					case '{':
					case '}':
					case '(':
					case ')':
						{
                            // Pushes the terminator back so ReadToken sees it as the start of the
                            // next token.
                            this.stream.Seek(-1, SeekOrigin.Current);
							okToLoop = true;
						}

						break;
					case '#':
						{
							// Decodes #XX: the first hex digit gives the high nibble and the
							// second the low, so "#41" gives 0x40 + 1 = 0x41. A malformed escape
							// is kept literally.
							bool validEncoding = true;
							int data1 = -1;
							int data2 = -1;

							data = this.stream.ReadByte();
							if (data >= '0' && data <= '9')
							{
								data1 = (data - '0') << 4;
							}
							else if (data >= 'A' && data <= 'F')
							{
								data1 = (data - 'A' + 10) << 4;
							}
							else if (data >= 'a' && data <= 'f')
							{
								data1 = (data - 'a' + 10) << 4;
							}
							else
							{
								// First character after '#' is not hex: the escape is kept
								// literally, and reading ends if the stream has ended.
								if (data == -1)
								{
									AppendByte(buffer, ref currentIndex, (byte)'#');
									AppendByte(buffer, ref currentIndex, (byte)data);
									okToLoop = true;
								}
								else
								{

									AppendByte(buffer, ref currentIndex, (byte)'#');
									AppendByte(buffer, ref currentIndex, (byte)data);
								}

								validEncoding = false;
							}

							if (!okToLoop && validEncoding)
							{
								int nextData = this.stream.ReadByte();
								if (nextData >= '0' && nextData <= '9')
								{
									data2 = nextData - '0';
								}
								else if (nextData >= 'A' && nextData <= 'F')
								{
									data2 = nextData - 'A' + 10;
								}
								else if (nextData >= 'a' && nextData <= 'f')
								{
									data2 = nextData - 'a' + 10;
								}
								else
								{
									// Second character is not hex: '#', the first digit and that
									// character are kept literally, so "#4G" stays "#4G".
									if (nextData == -1)
									{
										AppendByte(buffer, ref currentIndex, (byte)'#');
										AppendByte(buffer, ref currentIndex, (byte)data);
										okToLoop = true;
									}
									else
									{
										AppendByte(buffer, ref currentIndex, (byte)'#');
										AppendByte(buffer, ref currentIndex, (byte)data);
										AppendByte(buffer, ref currentIndex, (byte)nextData);
									}
								}
							}

							// Stores the decoded byte only when both digits were valid and the
							// stream did not end.
							if (!okToLoop && data1 != -1 && data2 != -1)
							{
								buffer[currentIndex++] = (byte)(data1 + data2);
							}
						}
						break;

					default:
						buffer[currentIndex++] = (byte)data;
						break;
				}

				if (okToLoop)
				{
					break;
				}					
			}

            return currentIndex;
		}

		/// <summary>
		/// Reads a literal string whose '(' ReadToken has already consumed, so open starts at 1.
		/// Nested parentheses are counted and kept; the ')' that brings open to zero ends the
		/// string and is not stored. Returns the bytes stored; if the buffer fills first,
		/// buffer.Length is returned and the rest of the string stays in the stream.
		/// </summary>
		internal int ReadLiteralString(byte[] buffer)
		{
			int numBytes = 0;
			int endPos = buffer.Length;
			int open = 1;
            int value = 0;
			int data = 0;

			while (numBytes < buffer.Length)
			{
				data = this.stream.ReadByte();

                // Every byte up to '(' lands here, including -1 for end of stream and plain
                // whitespace, which is stored as is.
                if (data <= '(')
				{
					if (data == -1)
					{
						endPos = numBytes;
						// Setting numBytes to buffer.Length ends the loop, while endPos keeps the
						// real count.
						numBytes = buffer.Length;
					}
					else if (data == '(')
					{
						open++;
						buffer[numBytes++] = (byte)data;
					}
					else
					{
						buffer[numBytes++] = (byte)data;
					}
				}
				else if (data == ')')
				{
					open--;
					if (open == 0)
					{
						endPos = numBytes;
						numBytes = buffer.Length;
					}
					else
					{
						buffer[numBytes++] = (byte)data;
					}
				}
				else if (data == '\\')
				{
                    // Escape sequence: the backslash itself is never stored.
                    data = this.stream.ReadByte();

					if (data == -1)
					{
						endPos = numBytes;
						numBytes = buffer.Length;
					}
					else if (data == 'n')
					{
						buffer[numBytes++] = (byte)'\n';
					}
					else if (data == 'r')
					{
						buffer[numBytes++] = (byte)'\r';
					}
					else if (data == 't')
					{
						buffer[numBytes++] = (byte)'\t';
					}
					else if (data == 'b')
					{
						buffer[numBytes++] = (byte)'\b';
					}
					else if (data == 'f')
					{
						buffer[numBytes++] = (byte)'\f';
					}
					else if (data == '(')
					{
						buffer[numBytes++] = (byte)'(';
					}
					else if (data == ')')
					{
						buffer[numBytes++] = (byte)')';
					}
					else if (data == '\\')
					{
						buffer[numBytes++] = (byte)'\\';
					}
					else if (data == '\n')
					{
					}
					else if (data == '\r')
					{
						// Must check for \r\n; these two character combination is the
						// new line character sequence inside a string. Must read one
						// extra character in this case.
						data = this.stream.ReadByte();
						// CR LF after a backslash is consumed whole and any other following byte
						// is pushed back, so, as with backslash-LF, a line break here stores
						// nothing.
						if (data == '\n')
						{
						}
                        else if (data != -1)
						{
                            this.stream.Seek(-1, SeekOrigin.Current);
						}
					}
					else if (data >= '0' && data <= '9')
					{
						// Read the next two octal digits
						value = data - '0';

						// Now see if there's another digit; should be at most 3 total
						data = this.stream.ReadByte();

						// Octal escape of up to three digits, built as value * 8 + digit: "\101"
						// gives (1 * 8 + 0) * 8 + 1 = 65. A non-digit that ends it early is pushed
						// back.
						if (data >= '0' && data <= '9')
						{
							value *= 8;
							value += data - '0';

							data = this.stream.ReadByte();

							if (data >= '0' && data <= '9')
							{
								value *= 8;
								value += data - '0';
							}
                            else if (data != -1)
							{
                                this.stream.Seek(-1, SeekOrigin.Current);
							}
						}
                        else if (data != -1)
						{
                            this.stream.Seek(-1, SeekOrigin.Current);
						}

						buffer[numBytes++] = (byte)value;
					}
					else
					{
						// Discards the '\' according to PDF spec
						buffer[numBytes++] = (byte)data;
					}
				}
				else
				{
					buffer[numBytes++] = (byte)data;
				}
			}
            return endPos;
		}

		/// <summary>
		/// Reads a hex string whose '&lt;' was already consumed, up to '&gt;' or end of stream.
		/// Bytes that are not hex digits, such as whitespace, are skipped; each pair of digits
		/// forms one byte, high nibble first, so "48 69&gt;" gives 0x48, 0x69. A trailing unpaired
		/// digit is not stored. Returns the byte count.
		/// </summary>
		internal int ReadHexString(byte[] buffer)
		{
			int currentIndex = 0;
			int endPos = buffer.Length;

			bool found = false;
			int value = 0;

			while (currentIndex < buffer.Length)
			{
				int data = this.stream.ReadByte();

				if (data == -1)
				{
					endPos = currentIndex;
					currentIndex = buffer.Length;
				}
				else if (data == '>')
				{
					endPos = currentIndex;
					currentIndex = buffer.Length;
				}
				else if (data == '0' ||
					data == '1' ||
					data == '2' ||
					data == '3' ||
					data == '4' ||
					data == '5' ||
					data == '6' ||
					data == '7' ||
					data == '8' ||
					data == '9' ||
					data == 'A' ||
					data == 'B' ||
					data == 'C' ||
					data == 'D' ||
					data == 'E' ||
					data == 'F' ||
					data == 'a' ||
					data == 'b' ||
					data == 'c' ||
					data == 'd' ||
					data == 'e' ||
					data == 'f')
				{
					if (found)
					{
						buffer[currentIndex] = (byte)((value * 16) + Tokenizer.HexValue(data));
						currentIndex++;
					}
					else
					{
						value = Tokenizer.HexValue(data);
					}

					// found flips on every digit; true means a high nibble is waiting in value.
					found = !found;
				}
			}

            return endPos;
		}

        /// <summary>
        /// Reads the next token into buffer and returns its length; types with no content, such as
        /// ArrayStart or DictionaryEnd, return 0 and leave the buffer unchanged. A stray ')' or a
        /// '&gt;' not followed by '&gt;' gives Invalid and -1.
        /// </summary>
        internal int ReadToken(byte[] buffer, out PdfTokenType tokenType)
		{
			// Start of token has been read in; i.e. non-alphanumeric character, ignoring comments
			int numBytes = 0;
			int data = 0;
			bool doTokenRead = true;

			while (doTokenRead)
			{
				data = this.stream.ReadByte();

				switch (data)
				{
					case -1:
						tokenType = PdfTokenType.EndOfFile;
						return numBytes;

					case 0x00:
					case 0x09:
					case 0x0a:
					case 0x0c:
					case 0x0d:
					case 0x20:
						// Whitespace and comments only move the position; the loop then reads the
						// next byte.
						this.SkipWhiteSpace();
						break;

					case '%':
						this.SkipComment();
						break;

					case '/':
						numBytes = this.ReadName(buffer);
						tokenType = PdfTokenType.Name;
						return numBytes;

					case '(':
						numBytes = this.ReadLiteralString(buffer);
						tokenType = PdfTokenType.String;
						return numBytes;

					case ')':
						tokenType = PdfTokenType.Invalid;
						doTokenRead = false;
						break;

					case '<':
						// '<<' opens a dictionary; otherwise the byte is pushed back and the hex
						// string reader starts at it.
						data = this.stream.ReadByte();
						if (data == '<')
						{
							tokenType = PdfTokenType.DictionaryStart;
						}
						else
						{
							this.stream.Seek(-1, SeekOrigin.Current);
							numBytes = this.ReadHexString(buffer);
							tokenType = PdfTokenType.String;
						}
						return numBytes;

					case '>':
						data = this.stream.ReadByte();
						if (data == '>')
						{
							tokenType = PdfTokenType.DictionaryEnd;
							return numBytes;
						}
						tokenType = PdfTokenType.Invalid;
						doTokenRead = false;
						break;

					case '[':
						tokenType = PdfTokenType.ArrayStart;
						return numBytes;

					case ']':
						tokenType = PdfTokenType.ArrayEnd;
						return numBytes;

					case '{':
						tokenType = PdfTokenType.ProcedureStart;
						return numBytes;

					case '}':
						tokenType = PdfTokenType.ProcedureEnd;
						return numBytes;

					case '+':
					case '-':
					case '.':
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
						// Pushes the first character back so ReadNumber can classify it as a sign,
						// a digit or '.'.
						this.stream.Seek(-1, SeekOrigin.Current);
						numBytes = this.ReadNumber(buffer, out tokenType);
						return numBytes;

					default:
						// Any other byte starts a bare word, read like a name and then classified,
						// so "true]" yields True with ']' left for the next call.
						this.stream.Seek(-1, SeekOrigin.Current);
						numBytes = this.ReadName(buffer);
						tokenType = Tokenizer.GetKeywordType(buffer, numBytes);
						return numBytes;
				}
            }

            tokenType = PdfTokenType.Invalid;
            return - 1;
        }
    }
}
