/*
 * Builds a composite font whose metrics and glyph widths come from the first entry of the
 * dictionary's DescendantFonts array. The constructor stores the dictionary and sets a 1000
 * default width, then LoadMetrics fills the per-code width table from DW and W and builds font
 * metrics from the descendant's FontDescriptor. GetCharWidth reads that table. EncodeStringOperand
 * writes text through Identity-H between parentheses.
 */
using System;
using System.Collections.Generic;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Internal font that takes its metrics and widths from a CID font dictionary.
	/// </summary>
	internal class CidDictionaryFont : PdfFont
	{
		/// <summary>
		/// Width for each character code, filled from the W array; codes absent here use
		/// defaultWidth.
		/// </summary>
		private Dictionary<int, int> charWidths;
		private int defaultWidth;

		internal CidDictionaryFont(PdfCosDictionary dictionary)
		{
			FontDictionary = dictionary;
			this.charWidths = new Dictionary<int, int>();
			this.defaultWidth = 1000;
			LoadMetrics();
		}

		#region Internal Properties

		/// <summary>
		/// Reads CapHeight from the first descendant font's descriptor, falls back to Ascent, then
		/// to 750, and scales by Size/1000; for example, Size 12 and CapHeight 700 give 8.4.
		/// </summary>
		internal override double CapHeight
		{
			get
			{
				double ascent = 750;
				PdfCosDictionary fontDescriptor = null;

				fontDescriptor = ((FontDictionary[PdfNames.DescendantFonts] as PdfCosArray)[0] as PdfCosDictionary)[PdfNames.FontDescriptor] as PdfCosDictionary;
				

				ascent = fontDescriptor.GetNumber("/CapHeight", -1);
				// A negative value, including the -1 default for a missing key, moves on to the
				// next fallback.
				if (ascent < 0)
				{
					ascent = fontDescriptor.GetNumber("/Ascent", -1);
					if (ascent < 0)
					{
						ascent = 750;
					}
				}

				return Size * ascent / 1000;
			}
		}

		internal override double LineHeight => Size;

		internal override bool IsSimpleFont => false;

		#endregion Internal Properties

		#region Private Methods

		private void LoadMetrics()
		{
			PdfCosDictionary fontDescriptor = null;

			PdfCosArray descendantFonts = FontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
			if (descendantFonts != null)
			{
				PdfCosDictionary descFont = descendantFonts[0] as PdfCosDictionary;
				if (descFont != null)
				{
					defaultWidth = descFont.GetInt(Pdf.Core.PdfNames.DW, 1000);

					PdfCosArray widths = descFont[PdfNames.W] as PdfCosArray;
					if (widths != null)
					{
						PdfCosArray w = null;

						int length = widths.Length;

						int j = 0;
						// W holds two entry forms: "c [w1 w2 ...]" gives consecutive codes from c
						// their own widths, for example [1 [500 600]] sets code 1 to 500 and code
						// 2 to 600. "cfirst clast w" gives every code in the range one width, for
						// example 10 20 300 sets codes 10 to 20 to 300.
						while (j < length)
						{
							int charCode = (int)widths.GetElementAsNumber(j);
							w = widths[j + 1] as PdfCosArray;
							if (w != null)
							{
								int len = w.Length;
								for (int i = 0; i < len; i++)
								{
									int charWidth = (int)w.GetElementAsNumber(i);
									this.charWidths[charCode + i] = charWidth;
								}

								j += 2;
							}
							else
							{
								int charCode1 = (int)widths.GetElementAsNumber(j + 1);
								int charWidth = (int)widths.GetElementAsNumber(j + 2);

								// The range is clamped to 0..char.MaxValue because GetCharWidth
								// looks codes up by char.
								int first = Math.Max(charCode, 0);
								int last = Math.Min(charCode1, (int)char.MaxValue);
								for (int i = first; i <= last; i++)
								{
									this.charWidths[i] = charWidth;
								}

								j += 3;
							}
						}
					}

					fontDescriptor = descFont[PdfNames.FontDescriptor] as PdfCosDictionary;
				}
			}

			if (fontDescriptor != null)
			{
				string fontName = PdfSyntaxHelper.UnescapeName(fontDescriptor.GetString("/FontName", "/").Substring(1));

				PdfCosArray bbox = fontDescriptor[PdfNames.FontBBox] as PdfCosArray;
				if (bbox == null)
				{
					// A missing FontBBox becomes an all-zero box, and metrics missing from the
					// descriptor default to 0.
					bbox = new PdfCosArray(new double[] { 0, 0, 0, 0 });
				}

				double ascent = fontDescriptor.GetNumber("/Ascent", 0);
				double descent = fontDescriptor.GetNumber("/Descent", 0);
				double leading = fontDescriptor.GetNumber("/Leading", 0);
				double capHeight = fontDescriptor.GetNumber("/CapHeight", 0);
				double xHeight = fontDescriptor.GetNumber("/XHeight", 0);
				double stemV = fontDescriptor.GetNumber("/StemV", 0);
				double stemH = fontDescriptor.GetNumber("/StemH", 0);
				double avgWidth = fontDescriptor.GetNumber("/AvgWidth", 0);
				double maxWidth = fontDescriptor.GetNumber("/MaxWidth", 0);


				fontMetrics = new PdfFontMetrics(fontName, ascent, descent, leading, capHeight, xHeight, stemV, stemH, avgWidth, maxWidth, bbox.GetDoubleArray());
			}
		}
		#endregion Private Methods


		internal override byte[] EncodeStringOperand(string text, bool unicode)
		{
			// Two bytes per escaped character plus two bytes for the parentheses; Identity-H
			// writes from offset 1, and bytes 40 and 41 close the operand.
			byte[] buffer = new byte[(EscapeString(text).Length) * (2) + (2)];
			IdentityEncoding.IdentityH.Encode(text, buffer, 1);
			buffer[0] = (byte)40;	//(
			buffer[buffer.Length - 1] = 41;	//)
			return buffer;
		}

		/// <summary>
		/// Returns the W width for the code or, when there is none, the DW value (1000 if DW is
		/// absent).
		/// </summary>
		public override double GetCharWidth(char charCode)
		{
			int width = this.defaultWidth;
			if (!charWidths.TryGetValue(charCode, out width))
			{
				width = this.defaultWidth; 
			}
			
			return width;
		}
	}
}
