/*
 * Draws postal-style barcodes in which every element is a one-module bar and the element code sets
 * only the bar's vertical extent, not its width. Render reserves room for text, fills the
 * background, then walks the symbol string left to right. Each RenderSymbol call returns the width
 * it used, and that width moves the next symbol along. The text is drawn last, over the whole area
 * between the quiet zones.
 */
using Mivoza.Pdf.NetStandard;


namespace Mivoza.Pdf.Graphics
{
	
    public abstract class PdfPostalBarcode : Pdf1DBarcode
	{
		
		public PdfPostalBarcode()
		{
			
		}

		
		public PdfPostalBarcode(string data)
			: base(data)
		{
			
		}

		
		protected override void Initialize()
		{
			// Only the checksum flag is set here; symbols are drawn from SymbolTable entries.
			enableCheckSum = true;
		}

		
		/// <summary>
		/// Text shrinks the bar height by the font size plus one point; text at the top moves the
		/// bars down by the same amount.
		/// </summary>
		protected internal override void Render()
		{
			string barcodeSymbols = GetBarcodeSymbols();
			// A zero barcode width stops before anything is painted, including the background.
			if (GetBarcodeWidth() == 0.0)
			{
				return;
			}
			double num = 0.0;
			double num2 = 0.0;
			double num3 = Height;
			double num4 = num3 - (QuietZoneTop + QuietZoneBottom) * xDimension;
			double num5 = Width;
			double num6 = Top + QuietZoneTop * xDimension;
			string text = GetBarcodeText();
			if (barcodeTextPosition != 0)
			{
				num = font.GetTextWidth(text);
				num2 = font.Size;
				// The extra point keeps the bars from touching the text band.
				num4 = num4 - num2 - 1.0;
				if (barcodeTextPosition == PdfBarcodeTextPosition.Top || barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded)
				{
					num6 = Top + num2 + 1.0;
				}
			}
			if (backgroundColor != null)
			{
				Painter.FillBar(left, Top, num5, num3, backgroundColor);
			}
			// Positions are relative to left; RenderSymbol adds left itself and returns only the
			// advance.
			double position = QuietZoneLeft * xDimension;
			for (int i = 0; i < barcodeSymbols.Length; i++)
			{
				char symbol = barcodeSymbols[i];
				double num7 = RenderSymbol(symbol, position, num6, num4, xDimension);
				// The intercharacter gap is added after each symbol, including the last, in module
				// units.
				position = position + num7 + intercharacterGapSize * xDimension;
			}
			if (barcodeTextPosition != 0)
			{
				PdfStringVerticalAlign wordsPosition = ((barcodeTextPosition == PdfBarcodeTextPosition.Top || barcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded) ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom);
				// Top or bottom alignment inside the full quiet-zone-bounded area places the text
				// in the band reserved above.
				Painter.DrawText(text, font, left, Top + QuietZoneTop * xDimension, Width, num3 - (QuietZoneTop + QuietZoneBottom) * xDimension, num, wordsPosition, textColor, backgroundColor);
			}
		}

		
		internal override double RenderSymbol(char symbol, double position, double top, double height, double moduleWidth)
		{
			// An entry that is not a PostalBarcodeSymbol gives null, so nothing is drawn and the
			// returned width is zero.
			PostalBarcodeSymbol connectionHelper = SymbolTable[symbol] as PostalBarcodeSymbol;
			double result = position;
			position = left + position;
			if (connectionHelper != null)
			{
				for (int i = 0; i < connectionHelper.RunWidths.Length; i++)
				{
					// Element codes pick the bar shape: 1 is the lower half, 2 is full height, 3
					// is the top 62.5%, 0 is the middle 25%, and 6 is the bottom 62.5%.
					if (connectionHelper.RunWidths[i] == '\x0001')
					{
						Painter.FillBar(position + barWidthReduction / 2.0, top + height / 2.0, moduleWidth - barWidthReduction, height / 2.0, barColor);
					}
					if (connectionHelper.RunWidths[i] == '\x0002')
					{
						Painter.FillBar(position + barWidthReduction / 2.0, top, moduleWidth - barWidthReduction, height, barColor);
					}
					if (connectionHelper.RunWidths[i] == '\x0003')
					{
						Painter.FillBar(position + barWidthReduction / 2.0, top, moduleWidth - barWidthReduction, 0.625 * height, barColor);
					}
					if (connectionHelper.RunWidths[i] == '\0')
					{
						Painter.FillBar(position + barWidthReduction / 2.0, top + 0.375 * height, moduleWidth - barWidthReduction, 0.25 * height, barColor);
					}
					if (connectionHelper.RunWidths[i] == '\x0006')
					{
						Painter.FillBar(position + barWidthReduction / 2.0, top + 0.375 * height, moduleWidth - barWidthReduction, 0.625 * height, barColor);
					}
					// Each element is one module wide and is followed by a one-module space,
					// except after the last.
					position += moduleWidth;
					if (i != connectionHelper.RunWidths.Length - 1)
					{
						position += moduleWidth;
					}
				}
			}
			// Example: three elements at module width 1 give bar, space, bar, space, bar, a width
			// of 5 with no trailing space.
			return position - left - result;
		}
	}
}
