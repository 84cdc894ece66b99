/*
 * Lays out and paints EAN-style barcodes. The digit text is split in two: the first digit picks a
 * parity row that offsets the left-half digits, the right-half digits use a separate symbol set,
 * and an optional 2- or 5-digit supplement sits to the right. Initialize fills the symbol table
 * and parity rows. GetBarcodeText builds prefix, data and check digit, GetDataToEncode maps that
 * text onto symbol-table keys, and GetBarcodeSymbols wraps it in start and stop symbols. Render
 * walks the symbols through RenderSymbol, places the readable digits, then calls RenderSupplement,
 * while GetActualWidth and GetActualHeight reserve room for text and supplement. The shown
 * subclasses call this Initialize first and then set their prefix, grouping and required length.
 */
using System;
using System.Text;
using Mivoza.Pdf.NetStandard;





namespace Mivoza.Pdf.Graphics
{
	
    public abstract class PdfEanBarcode : Pdf1DBarcode
	{
		/// <summary>
		/// When true, Render draws the leading digit from the top of the bar area over the full
		/// height; otherwise it is inset by half the font size and given the font size less height.
		/// </summary>
		private bool firstDigitOnSameBaseline;

		

		/// <summary>
		/// Two or five digits drawn as a separate small symbol right of the main bars; null or
		/// empty means no supplement is drawn or measured.
		/// </summary>
		protected string supplement;

		

		protected PdfBarcodeTextPosition supplementTextPosition;

		

		/// <summary>
		/// Bar height of the supplement symbol, independent of the main yDimension.
		/// </summary>
		protected double supplementYDimension;

		/// <summary>
		/// Fraction of a module that RenderSymbol takes off or adds to the bars of twelve fixed
		/// symbol keys, also shifting the following runs; at zero every run keeps its nominal
		/// width.
		/// </summary>
		private double barWidthAdjustment;

		

		/// <summary>
		/// Digits per half whose width (times digitModuleCount modules) sets the width of each
		/// printed text box when splitData is on.
		/// </summary>
		protected int groupEncodeCount;

		

		/// <summary>
		/// Number of barcode-text characters printed in the first group; the second group takes the
		/// rest.
		/// </summary>
		protected int groupDisplayCount;

		/// <summary>
		/// Modules per digit symbol; every digit entry's runs in Initialize sum to this 7.
		/// </summary>
		private int digitModuleCount;

		

		/// <summary>
		/// When true, the check digit is printed right of the bars, removed from the text group,
		/// and its text width is added in GetActualWidth.
		/// </summary>
		protected bool separateCheckDigit;

		

		/// <summary>
		/// Prints the text as two groups and keeps the symbol at index Length/2 at full bar height.
		/// </summary>
		protected bool splitData;

		

		/// <summary>
		/// Key inserted between the two halves by GetDataToEncode.
		/// </summary>
		protected char middleSymbol;

		private byte[][] leftParityPatterns;

		/// <summary>
		/// Rows indexed by the two-digit supplement checksum (0..3), offsets added to the
		/// supplement digits the same way.
		/// </summary>
		private byte[][] twoDigitSupplementParity;

		/// <summary>
		/// Rows indexed by the five-digit supplement checksum (0..9).
		/// </summary>
		private byte[][] fiveDigitSupplementParity;

		/// <summary>
		/// Modules of space between the main bars and the supplement, counted into the width.
		/// </summary>
		private double supplementGap;

		

		public PdfEanBarcode()
		{
			barWidthAdjustment = 0.0;
			firstDigitOnSameBaseline = false;
		}

		

		public PdfEanBarcode(string data)
			: base(data)
		{
			barWidthAdjustment = 0.0;
			firstDigitOnSameBaseline = false;
		}

		
		public bool FirstDigitOnSameBaseline
		{
			get
			{
				return firstDigitOnSameBaseline;
			}
			set
			{
				firstDigitOnSameBaseline = value;
			}
		}

		
		/// <summary>
		/// Null and empty are stored as given and mean no supplement; otherwise every character
		/// must be in allowedSymbols and then the length must be 2 or 5, so "AB" fails on
		/// characters before its length is checked.
		/// </summary>
		public string Supplement
		{
			get
			{
				return supplement;
			}
			set
			{
				if (value != null)
				{
					if (value.Length > 0)
					{
						for (int i = 0; i < value.Length; i++)
						{
							if (allowedSymbols.IndexOf(value[i]) == -1)
							{
								throw new ArgumentOutOfRangeException("Supplement", "Invalid characters in data supplement");
							}
						}
						
						if (value.Length != 2 && value.Length != 5)
						{
							throw new ArgumentOutOfRangeException("Supplement", "Supplement allows only 2 or 5 digits.");
						}
					}
				}
				supplement = value;
			}
		}

		
		public PdfBarcodeTextPosition SupplementTextPosition
		{
			get
			{
				return supplementTextPosition;
			}
			set
			{
				supplementTextPosition = value;
			}
		}

		
		public double SupplementYDimension
		{
			get
			{
				return supplementYDimension;
			}
			set
			{
				// Zero is rejected along with negatives, since it is used directly as a bar
				// height.
				if (value <= 0.0)
				{
					throw new ArgumentOutOfRangeException("SupplementYDimension", "SupplementYDimension can not be less than or equal to zero.");
				}
				supplementYDimension = value;
			}
		}

		

		/// <summary>
		/// Sets EAN defaults, then builds the parity rows and symbol table that GetDataToEncode,
		/// GetSupplementSymbols and RenderSymbol look keys up in.
		/// </summary>
		protected override void Initialize()
		{
			digitModuleCount = 7;
			supplementGap = 10.0;
			font.Size = 8.0;
			// Start, middle and stop characters are keys into the last table entries below.
			startSymbol = '\u00FD';
			middleSymbol = '\u00FE';
			stopSymbol = '\u00FF';
			allowedSymbols = "0123456789";
			intercharacterGapSize = 0.0;
			enableCheckSum = true;
			showCheckSum = true;
			barcodeTextPosition = PdfBarcodeTextPosition.BottomEmbedded;
			supplementTextPosition = PdfBarcodeTextPosition.Top;
			// Row 0 is all zeros, so a leading '0' keeps every left digit in the '\0'..'\t' keys.
			leftParityPatterns = new byte[10][];
			leftParityPatterns[0] = new byte[6];
			leftParityPatterns[1] = new byte[6] { 0, 0, 16, 0, 16, 16 };
			leftParityPatterns[2] = new byte[6] { 0, 0, 16, 16, 0, 16 };
			leftParityPatterns[3] = new byte[6] { 0, 0, 16, 16, 16, 0 };
			leftParityPatterns[4] = new byte[6] { 0, 16, 0, 0, 16, 16 };
			leftParityPatterns[5] = new byte[6] { 0, 16, 16, 0, 0, 16 };
			leftParityPatterns[6] = new byte[6] { 0, 16, 16, 16, 0, 0 };
			leftParityPatterns[7] = new byte[6] { 0, 16, 0, 16, 0, 16 };
			leftParityPatterns[8] = new byte[6] { 0, 16, 0, 16, 16, 0 };
			leftParityPatterns[9] = new byte[6] { 0, 16, 16, 0, 16, 0 };
			twoDigitSupplementParity = new byte[4][];
			twoDigitSupplementParity[0] = new byte[2];
			twoDigitSupplementParity[1] = new byte[2] { 0, 16 };
			twoDigitSupplementParity[2] = new byte[2] { 16, 0 };
			twoDigitSupplementParity[3] = new byte[2] { 16, 16 };
			fiveDigitSupplementParity = new byte[10][];
			fiveDigitSupplementParity[0] = new byte[5] { 16, 16, 0, 0, 0 };
			fiveDigitSupplementParity[1] = new byte[5] { 16, 0, 16, 0, 0 };
			fiveDigitSupplementParity[2] = new byte[5] { 16, 0, 0, 16, 0 };
			fiveDigitSupplementParity[3] = new byte[5] { 16, 0, 0, 0, 16 };
			fiveDigitSupplementParity[4] = new byte[5] { 0, 16, 16, 0, 0 };
			fiveDigitSupplementParity[5] = new byte[5] { 0, 0, 16, 16, 0 };
			fiveDigitSupplementParity[6] = new byte[5] { 0, 0, 0, 16, 16 };
			fiveDigitSupplementParity[7] = new byte[5] { 0, 16, 0, 16, 0 };
			fiveDigitSupplementParity[8] = new byte[5] { 0, 16, 0, 0, 16 };
			fiveDigitSupplementParity[9] = new byte[5] { 0, 0, 16, 0, 16 };
			SymbolTable['\0'] = new BarcodeSymbol('\0', 0, new byte[5] { 0, 3, 2, 1, 1 });
			SymbolTable['\u0001'] = new BarcodeSymbol('\u0001', 1, new byte[5] { 0, 2, 2, 2, 1 });
			SymbolTable['\u0002'] = new BarcodeSymbol('\u0002', 2, new byte[5] { 0, 2, 1, 2, 2 });
			SymbolTable['\u0003'] = new BarcodeSymbol('\u0003', 3, new byte[5] { 0, 1, 4, 1, 1 });
			SymbolTable['\u0004'] = new BarcodeSymbol('\u0004', 4, new byte[5] { 0, 1, 1, 3, 2 });
			SymbolTable['\u0005'] = new BarcodeSymbol('\u0005', 5, new byte[5] { 0, 1, 2, 3, 1 });
			SymbolTable['\u0006'] = new BarcodeSymbol('\u0006', 6, new byte[5] { 0, 1, 1, 1, 4 });
			SymbolTable['\a'] = new BarcodeSymbol('\a', 7, new byte[5] { 0, 1, 3, 1, 2 });
			SymbolTable['\b'] = new BarcodeSymbol('\b', 8, new byte[5] { 0, 1, 2, 1, 3 });
			SymbolTable['\t'] = new BarcodeSymbol('\t', 9, new byte[5] { 0, 3, 1, 1, 2 });
			SymbolTable['\u0010'] = new BarcodeSymbol('\u0010', 0, new byte[5] { 0, 1, 1, 2, 3 });
			SymbolTable['\u0011'] = new BarcodeSymbol('\u0011', 1, new byte[5] { 0, 1, 2, 2, 2 });
			SymbolTable['\u0012'] = new BarcodeSymbol('\u0012', 2, new byte[5] { 0, 2, 2, 1, 2 });
			SymbolTable['\u0013'] = new BarcodeSymbol('\u0013', 3, new byte[5] { 0, 1, 1, 4, 1 });
			SymbolTable['\u0014'] = new BarcodeSymbol('\u0014', 4, new byte[5] { 0, 2, 3, 1, 1 });
			SymbolTable['\u0015'] = new BarcodeSymbol('\u0015', 5, new byte[5] { 0, 1, 3, 2, 1 });
			SymbolTable['\u0016'] = new BarcodeSymbol('\u0016', 6, new byte[5] { 0, 4, 1, 1, 1 });
			SymbolTable['\u0017'] = new BarcodeSymbol('\u0017', 7, new byte[5] { 0, 2, 1, 3, 1 });
			SymbolTable['\u0018'] = new BarcodeSymbol('\u0018', 8, new byte[5] { 0, 3, 1, 2, 1 });
			SymbolTable['\u0019'] = new BarcodeSymbol('\u0019', 9, new byte[5] { 0, 2, 1, 1, 3 });
			// ASCII digit keys are reached only by right-half characters, which GetDataToEncode
			// appends unchanged; they start with a bar.
			SymbolTable['0'] = new BarcodeSymbol('0', 0, new byte[4] { 3, 2, 1, 1 });
			SymbolTable['1'] = new BarcodeSymbol('1', 1, new byte[4] { 2, 2, 2, 1 });
			SymbolTable['2'] = new BarcodeSymbol('2', 2, new byte[4] { 2, 1, 2, 2 });
			SymbolTable['3'] = new BarcodeSymbol('3', 3, new byte[4] { 1, 4, 1, 1 });
			SymbolTable['4'] = new BarcodeSymbol('4', 4, new byte[4] { 1, 1, 3, 2 });
			SymbolTable['5'] = new BarcodeSymbol('5', 5, new byte[4] { 1, 2, 3, 1 });
			SymbolTable['6'] = new BarcodeSymbol('6', 6, new byte[4] { 1, 1, 1, 4 });
			SymbolTable['7'] = new BarcodeSymbol('7', 7, new byte[4] { 1, 3, 1, 2 });
			SymbolTable['8'] = new BarcodeSymbol('8', 8, new byte[4] { 1, 2, 1, 3 });
			SymbolTable['9'] = new BarcodeSymbol('9', 9, new byte[4] { 3, 1, 1, 2 });
			SymbolTable['\u00F0'] = new BarcodeSymbol('\u00F0', 0, new byte[3] { 1, 1, 2 });
			SymbolTable['\u00F1'] = new BarcodeSymbol('\u00F1', 1, new byte[3] { 0, 1, 1 });
			SymbolTable['\u00FD'] = new BarcodeSymbol('\u00FD', 0, new byte[3] { 1, 1, 1 });
			SymbolTable['\u00FE'] = new BarcodeSymbol('\u00FE', 0, new byte[6] { 0, 1, 1, 1, 1, 1 });
			SymbolTable['\u00FF'] = new BarcodeSymbol('\u00FF', 0, new byte[3] { 1, 1, 1 });
		}

		

		/// <summary>
		/// Leading character of the barcode text, drawn left of the bars in embedded layouts;
		/// GetActualWidth skips it when it is empty.
		/// </summary>
		protected virtual string GetFirstDigit()
		{
			return GetBarcodeText().Substring(0, 1);
		}

		

		/// <summary>
		/// In embedded layouts adds the first digit's text width, then either the check digit's
		/// text width or the first digit's width a second time; the supplement width is added for
		/// every layout.
		/// </summary>
		protected override double GetActualWidth()
		{
			double result = base.GetActualWidth();
			if (barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded || barcodeTextPosition == PdfBarcodeTextPosition.BottomEmbedded)
			{
				string text = GetFirstDigit();
				if (text.Length > 0)
				{
					result += font.GetTextWidth(text);
				}
				if (separateCheckDigit)
				{
					char[] checkSumSymbols = GetCheckSumSymbols();
					result += font.GetTextWidth(new string(checkSumSymbols));
				}
				else if (text.Length > 0)
				{
					result += font.GetTextWidth(text);
				}
			}
			result += GetSupplementWidth();
			return result;
		}

		

		/// <summary>
		/// Bar height plus top and bottom quiet zones in modules, plus the full font size for Top
		/// or Bottom text or half of it for embedded text, which overlaps shortened bars; e.g.
		/// yDimension 50, quiet zones 2 each, xDimension 1, font 8, BottomEmbedded gives 58.
		/// </summary>
		protected override double GetActualHeight()
		{
			double num = yDimension + (QuietZoneTop + QuietZoneBottom) * xDimension;
			// A zero text position adds no text height.
			if (barcodeTextPosition != 0)
			{
				double num2 = font.Size;
				if (barcodeTextPosition == PdfBarcodeTextPosition.Top || barcodeTextPosition == PdfBarcodeTextPosition.Bottom)
				{
					num += num2;
				}
				if (barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded || barcodeTextPosition == PdfBarcodeTextPosition.BottomEmbedded)
				{
					num += num2 / 2.0;
				}
			}
			return num;
		}

		
		protected internal override char[] GetCheckSumSymbols()
		{
			return GetCheckSumSymbols(data);
		}

		/// <summary>
		/// Weights the prefixed digits 3, 1, 3, ... starting from the rightmost and returns the
		/// digit that lifts the sum to a multiple of ten; e.g. "12" gives 2*3 + 1*1 = 7, so '3',
		/// while a sum of 30 takes the first branch and gives '0'.
		/// </summary>
		protected char[] GetCheckSumSymbols(string data)
		{
			char[] array = new char[1];
			int num = 0;
			bool flag = true;
			string text = GetDataPrefix() + data;
			for (int num2 = text.Length - 1; num2 >= 0; num2--)
			{
				int num3 = flag ? 3 : 1;
				int num4 = text[num2] - 48;
				num += num4 * num3;
				flag = !flag;
			}
			if (num % 10 == 0)
			{
				array[0] = '0';
			}
			else
			{
				array[0] = (char)(48 + (10 - num % 10));
			}
			return array;
		}

		
		/// <summary>
		/// Prefix, data and, when enableCheckSum is on, the check digit; Render slices this string
		/// for the printed groups, so its length must match groupDisplayCount and requiredLength.
		/// </summary>
		protected override string GetBarcodeText()
		{
			char[] array = null;
			string text = "";
			if (enableCheckSum)
			{
				array = GetCheckSumSymbols();
				for (int i = 0; i < array.Length; i++)
				{
					text += array[i];
				}
			}
			return GetDataPrefix() + data + text;
		}

		
		/// <summary>
		/// Digits placed before the data for both the checksum and the encoding; empty here.
		/// </summary>
		protected virtual string GetDataPrefix()
		{
			return "";
		}

		
		/// <summary>
		/// Start and stop are each left off when their symbol is '\0' or showStartStopCharacters is
		/// false, which shifts the indices Render treats as full-height.
		/// </summary>
		protected override string GetBarcodeSymbols()
		{
			string text = (string.Empty + ((startSymbol == '\0' || !showStartStopCharacters) ? "" : new string(startSymbol, 1)));
			string text2 = (string.Empty + ((stopSymbol == '\0' || !showStartStopCharacters) ? "" : new string(stopSymbol, 1)));
			string barcodeText = GetBarcodeText();
			string text3 = GetDataToEncode(barcodeText);
			return text + text3 + text2;
		}

		
		/// <summary>
		/// The first character is not drawn as bars; it picks the parity row that offsets the next
		/// (Length-1)/2 characters, after which come the middle symbol and the remaining characters
		/// as plain ASCII digits. For a 13-character text starting '1', row {0,0,16,0,16,16} gives
		/// the third left digit offset 16, so a 5 there becomes key 21.
		/// </summary>
		protected override string GetDataToEncode(string originalData)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// Must be a digit 0..9 to index the ten parity rows; each row has six offsets,
			// bounding the left half at six digits.
			int num = originalData[0] - 48;
			byte[] array = leftParityPatterns[num];
			int num2 = (originalData.Length - 1) / 2;
			for (int i = 1; i <= num2; i++)
			{
				int num3 = originalData[i] - 48;
				num3 += array[i - 1];
				stringBuilder.Append((char)num3);
			}
			stringBuilder.Append(middleSymbol);
			stringBuilder.Append(originalData.Substring(num2 + 1));
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Two digits give their value mod 4 (e.g. "34" gives 2); five digits weight positions 1,
		/// 3, 5 by 3 and 2, 4 by 9, mod 10, e.g. "52495": 14*3 + 11*9 = 141, giving 1. Callers
		/// reach this only with a non-empty supplement.
		/// </summary>
		private int GetSupplementChecksum()
		{
			int result = 0;
			if (supplement.Length == 2)
			{
				result = int.Parse(supplement) % 4;
			}
			if (supplement.Length == 5)
			{
				int num = supplement[0] - 48;
				int num2 = supplement[1] - 48;
				int num3 = supplement[2] - 48;
				int num4 = supplement[3] - 48;
				int num5 = supplement[4] - 48;
				int num6 = (num + num3 + num5) * 3;
				int num7 = (num2 + num4) * 9;
				result = (num6 + num7) % 10;
			}
			return result;
		}

		private string GetSupplementSymbols()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append('\u00F0');
			int num = GetSupplementChecksum();
			byte[] array = ((supplement.Length != 2) ? fiveDigitSupplementParity[num] : twoDigitSupplementParity[num]);
			for (int i = 0; i < supplement.Length; i++)
			{
				int num2 = supplement[i] - 48;
				num2 += array[i];
				stringBuilder.Append((char)num2);
				if (i != supplement.Length - 1)
				{
					stringBuilder.Append('\u00F1');
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Zero without a supplement; otherwise the module widths of all supplement symbols plus
		/// the gap and the right quiet zone, all scaled by xDimension. RenderSupplement takes the
		/// gap back out to find where the symbol starts.
		/// </summary>
		private double GetSupplementWidth()
		{
			double result = 0.0;
			if (supplement != null && supplement.Length > 0)
			{
				string text = GetSupplementSymbols();
				for (int i = 0; i < text.Length; i++)
				{
					BarcodeSymbol diskAttribute = SymbolTable[text[i]];
					result += diskAttribute.GetWidth(1.0) * xDimension;
				}
				result = result + supplementGap * xDimension + QuietZoneRight * xDimension;
			}
			return result;
		}

		
		/// <summary>
		/// Non-embedded text positions go to base.Render and then the supplement. Embedded layouts
		/// paint the background, the bars after the first digit column, the text boxes, the
		/// separate check digit and the supplement.
		/// </summary>
		protected internal override void Render()
		{
			double num = xDimension;
			double num2 = yDimension;
			double actualHeight = GetActualHeight();
			double num3 = Width;
			double height = 0.0;
			double num4 = 0.0;
			string text = GetBarcodeText();
			height = font.GetTextWidth(text);
			num4 = font.Size;
			if (barcodeTextPosition != PdfBarcodeTextPosition.TopEmbedded && barcodeTextPosition != PdfBarcodeTextPosition.BottomEmbedded)
			{
				base.Render();
				RenderSupplement(actualHeight - (QuietZoneTop + QuietZoneBottom) * num, num4);
				return;
			}
			string barcodeSymbols = GetBarcodeSymbols();
			// Nothing is drawn when the base reports zero bar width.
			if (GetBarcodeWidth() == 0.0)
			{
				return;
			}
			double num5 = Top + QuietZoneTop * num;
			if (backgroundColor != null)
			{
				Painter.FillBar(left, Top, num3, actualHeight, backgroundColor);
			}
			// From here actualHeight is the height inside the vertical quiet zones.
			actualHeight -= (QuietZoneTop + QuietZoneBottom) * num;
			double firstDigit = font.GetTextWidth(GetFirstDigit());
			double height2 = 0.0;
			if (separateCheckDigit)
			{
				char[] checkSumSymbols;
				height2 = font.GetTextWidth(new string(checkSumSymbols = GetCheckSumSymbols()));
			}
			double num6 = firstDigit + QuietZoneLeft * num;
			for (int i = 0; i < barcodeSymbols.Length; i++)
			{
				double num7 = 0.0;
				// Start, stop and, with splitData, the symbol at Length/2 keep full height; the
				// rest lose half the font size. With 15 symbols (start, six, middle, six, stop),
				// 15/2 = 7 is the middle pattern.
				if (i == 0 || i == barcodeSymbols.Length - 1 || (splitData && i == barcodeSymbols.Length / 2))
				{
					num7 = 0.0;
				}
				else
				{
					num7 = num4 / 2.0;
				}
				double num8 = 0.0;
				// For TopEmbedded each bar moves down by half the font size plus its own
				// shortening, so all bar bottoms align and the text gap opens at the top;
				// BottomEmbedded aligns the tops instead.
				if (barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded)
				{
					num8 = num7 + num4 / 2.0;
				}
				double num9 = RenderSymbol(barcodeSymbols[i], num6, num5 + num8, num2 - num7, num);
				// RenderSymbol returns its advance, keeping num6 the running x offset from left.
				num6 += num9;
			}
			PdfStringVerticalAlign wordsPosition = ((barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded) ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom);
			if (firstDigit > 0.0)
			{
				double text2 = (firstDigitOnSameBaseline ? num5 : (num5 + num4 / 2.0));
				double height3 = (firstDigitOnSameBaseline ? actualHeight : (actualHeight - num4));
				Painter.DrawText(GetFirstDigit(), font, left + QuietZoneLeft * num, text2, firstDigit, height3, firstDigit, PdfStringHorizontalAlign.Left, wordsPosition, textColor, null);
			}
			// Three modules, the start pattern width, so the text boxes begin after it.
			double num10 = 3.0 * num;
			if (splitData)
			{
				// Skips the first character of the text when it is printed on its own.
				int num11 = ((firstDigit > 0.0) ? 1 : 0);
				// Each group box is as wide as groupEncodeCount digit symbols, e.g. 6 * 7 = 42
				// modules.
				double num12 = (double)(digitModuleCount * groupEncodeCount) * num;
				string text3 = text.Substring(num11, groupDisplayCount);
				height = font.GetTextWidth(text3);
				Painter.DrawText(text3, font, left + QuietZoneLeft * num + firstDigit + num10, num5, num12, actualHeight, height, wordsPosition, textColor, null);
				// With the shown subclasses' settings (six and six, first digit printed), a
				// 13-character text prints characters 1..6 and then 7..12 here.
				string text4 = text.Substring(groupDisplayCount + num11);
				if (separateCheckDigit)
				{
					text4 = text4.Substring(0, text4.Length - 1);
				}
				height = font.GetTextWidth(text4);
				// The second box starts past the first box, the start width again, and one more
				// module.
				Painter.DrawText(text4, font, left + QuietZoneLeft * num + firstDigit + num10 + num12 + num10 + num, num5, num12, actualHeight, height, wordsPosition, textColor, null);
			}
			else
			{
				// Box width is requiredLength[0] digit symbols plus three modules.
				height = (double)(digitModuleCount * requiredLength[0]) * num + num10;
				string text5 = text;
				if (firstDigit > 0.0)
				{
					text5 = text5.Substring(1);
				}
				if (separateCheckDigit)
				{
					text5 = text5.Substring(0, text5.Length - 1);
				}
				Painter.DrawText(text5, font, left + QuietZoneLeft * num + firstDigit + 1.0 + num10, num5, height, actualHeight, height, wordsPosition, textColor, null);
			}
			if (separateCheckDigit)
			{
				PdfStringVerticalAlign wordsPosition2 = ((barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded) ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom);
				// The check digit is right-aligned at the end of the bar area (base width less the
				// horizontal quiet zones), shifted by the first digit column.
				double num13 = base.GetActualWidth() - (QuietZoneLeft + QuietZoneRight) * num;
				string text6 = text.Substring(text.Length - 1);
				Painter.DrawText(text6, font, left + QuietZoneLeft * num + firstDigit + num13, num5 + num4 / 2.0, height2, actualHeight - num4, height2, PdfStringHorizontalAlign.Right, wordsPosition2, textColor, null);
			}
			RenderSupplement(actualHeight - (QuietZoneTop + QuietZoneBottom) * num, num4);
		}

		
		/// <summary>
		/// Draws a symbol's runs from left + position, filling even-indexed runs as bars and
		/// leaving odd ones as spaces, and returns how far x advanced; e.g. '0' with runs
		/// {3,2,1,1}, module 1 and no adjustments draws bars of 3 and 1 at offsets 0 and 5 and
		/// returns 7.
		/// </summary>
		internal override double RenderSymbol(char symbol, double position, double top, double height, double moduleWidth)
		{
			int num = 1;
			double num2 = 0.0;
			// The first six keys narrow their bars by the adjustment and start with a negative
			// shift; the last six widen them by the same amount and start with a positive shift.
			// The sign alternates per run.
			switch (symbol)
			{
			case '\u0001':
				num2 = barWidthAdjustment;
				num = -1;
				break;
			case '\u0002':
				num2 = barWidthAdjustment;
				num = -1;
				break;
			case '\u0017':
				num2 = barWidthAdjustment;
				num = -1;
				break;
			case '\u0018':
				num2 = barWidthAdjustment;
				num = -1;
				break;
			case '7':
				num2 = barWidthAdjustment;
				num = -1;
				break;
			case '8':
				num2 = barWidthAdjustment;
				num = -1;
				break;
			case '\u0007':
				num2 = 0.0 - barWidthAdjustment;
				num = 1;
				break;
			case '\b':
				num2 = 0.0 - barWidthAdjustment;
				num = 1;
				break;
			case '\u0011':
				num2 = 0.0 - barWidthAdjustment;
				num = 1;
				break;
			case '\u0012':
				num2 = 0.0 - barWidthAdjustment;
				num = 1;
				break;
			case '1':
				num2 = 0.0 - barWidthAdjustment;
				num = 1;
				break;
			case '2':
				num2 = 0.0 - barWidthAdjustment;
				num = 1;
				break;
			}
			BarcodeSymbol diskAttribute = SymbolTable[symbol];
			double result = position;
			position = left + position;
			if (diskAttribute != null)
			{
				double num3 = moduleWidth * num2;
				for (int i = 0; i < diskAttribute.RunWidths.Length; i++)
				{
					// A bar is drawn only if its nominal width exceeds barWidthReduction, and it
					// is moved right by half the reduction so it stays centred in its run.
					if (i % 2 == 0 && (double)(int)diskAttribute.RunWidths[i] * moduleWidth - barWidthReduction > 0.0)
					{
						Painter.FillBar(position + barWidthReduction / 2.0, top, (double)(int)diskAttribute.RunWidths[i] * moduleWidth - barWidthReduction - num3, height, barColor);
					}
					// Zero-width runs neither advance nor flip the sign, so a leading 0 makes the
					// symbol open with the space at index 1.
					if (diskAttribute.RunWidths[i] > 0)
					{
						position = position + (double)(int)diskAttribute.RunWidths[i] * moduleWidth + (double)num * num3;
						num = -num;
					}
				}
			}
			return position - left - result;
		}

		/// <summary>
		/// Draws the supplement vertically centred on barcodeHeight and placed so it ends at the
		/// right quiet zone inside Width, with its digits above or below its bars; num3 is the
		/// block height, which is the bars plus the text height when text is shown.
		/// </summary>
		private void RenderSupplement(double barcodeHeight, double textHeight)
		{
			if (supplement != null && supplement.Length > 0)
			{
				double num = xDimension;
				double num2 = supplementYDimension;
				double num3 = num2;
				if (supplementTextPosition != 0)
				{
					num3 += textHeight;
				}
				double num4 = GetSupplementWidth() - supplementGap * num;
				double num5 = Width - num4;
				double num6 = 0.0;
				// Centres the block: with barcodeHeight 50, supplement bars 40 and text 8, the
				// 48-unit block starts 1 unit below the top quiet zone.
				double num7 = Top + QuietZoneTop * num + (barcodeHeight - num3) / 2.0;
				double num8 = num7;
				// Text on top pushes the supplement bars down by the text height.
				if (supplementTextPosition == PdfBarcodeTextPosition.Top || supplementTextPosition == PdfBarcodeTextPosition.TopEmbedded)
				{
					num8 += textHeight;
				}
				string text = GetSupplementSymbols();
				for (int i = 0; i < text.Length; i++)
				{
					num6 = RenderSymbol(text[i], num5, num8, num2, num);
					num5 += num6;
				}
				if (supplementTextPosition != 0)
				{
					PdfStringVerticalAlign wordsPosition = ((supplementTextPosition == PdfBarcodeTextPosition.TopEmbedded || supplementTextPosition == PdfBarcodeTextPosition.Top) ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom);
					double height = font.GetTextWidth(supplement);
					// The text box spans the supplement width and the full block height.
					Painter.DrawText(supplement, font, left + Width - num4, num7, num4, num3, height, wordsPosition, textColor, null);
				}
			}
		}
	}
}
