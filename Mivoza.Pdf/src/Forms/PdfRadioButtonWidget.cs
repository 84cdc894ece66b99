using System;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Forms
{
	public class PdfRadioButtonWidget : PdfCheckWidget
	{
		public PdfRadioButtonWidget()
		{
			AnnotationDictionary[PdfNames.Type] = PdfNames.Annot;
			AnnotationDictionary[PdfNames.Subtype] = PdfNames.Widget;
			AnnotationDictionary[PdfNames.H] = PdfNames.I;
			AnnotationDictionary[PdfNames.AS] = PdfNames.Off;
			AnnotationDictionary[PdfNames.Rect] = new PdfCosArray(new double[]
			{
				0.0,
				0.0,
				1.0,
				1.0
			});
			// F 4 is the Print annotation flag, so the widget is printed.
			AnnotationDictionary[PdfNames.F] = new PdfCosNumber(4.0);
			PdfCosDictionary pdfCosDictionary = new PdfCosDictionary();
			pdfCosDictionary[PdfNames.Yes] = PdfCosNull.Instance;
			PdfCosDictionary pdfCosDictionary2 = new PdfCosDictionary();
			pdfCosDictionary2[PdfNames.N] = pdfCosDictionary;
			AnnotationDictionary[PdfNames.AP] = pdfCosDictionary2;
			Font = new PdfStandardFont(PdfStandardFontFace.ZapfDingbats, 1.0);
			TextColor = new PdfRgbColor(0, 0, 0);
			CheckedStateNormalAppearance = new PdfAnnotationAppearance(1.0, 1.0);
			UncheckedStateNormalAppearance = new PdfAnnotationAppearance(1.0, 1.0);
		}

		internal PdfRadioButtonWidget(PdfCosDictionary dictionary) : base(dictionary)
		{
		}

		internal override void DrawBackground(PdfAnnotationAppearance appearance)
		{
			PdfColor backgroundColor = BackgroundColor;
			if (backgroundColor != null)
			{
				PdfBrush pdfBrush = new PdfBrush(backgroundColor);
				// Circle style fills an ellipse over the whole appearance box, and any other style
				// fills the full rectangle; without a background color nothing is drawn.
				if (CheckStyle == PdfCheckStyle.Circle)
				{
					appearance.Graphics.DrawEllipse(pdfBrush, 0.0, 0.0, appearance.Width, appearance.Height);
					return;
				}
				appearance.Graphics.DrawRectangle(pdfBrush, 0.0, 0.0, appearance.Width, appearance.Height);
			}
		}

		internal override double[] DrawBorder(PdfAnnotationAppearance appearance, bool state)
		{
			PdfColor borderColor = BorderColor;
			double width = BorderWidth;
			// A color without a width gets a 1-point border and a width without a color gets
			// black, so a border is drawn whenever either one is given.
			if (width == 0.0 && borderColor != null)
			{
				width = 1.0;
			}
			if (width != 0.0 && borderColor == null)
			{
				borderColor = new PdfRgbColor(0, 0, 0);
			}
			double left = 0.0;
			double top = 0.0;
			double right = 0.0;
			double bottom = 0.0;
			if (borderColor != null)
			{
				PdfPen pdfPen = new PdfPen(borderColor, width);
				if (CheckStyle == PdfCheckStyle.Circle)
				{
					// The stroke is centered on its path, so the path is offset by half the width
					// and shrunk by the full width: for a 20x20 box with width 2 the shape runs
					// from 1 to 19 and the ink stays within 0 to 20.
					appearance.Graphics.DrawEllipse(pdfPen, width / 2.0, width / 2.0, appearance.Width - width, appearance.Height - width);
				}
				else
				{
					appearance.Graphics.DrawRectangle(pdfPen, width / 2.0, width / 2.0, appearance.Width - width, appearance.Height - width);
				}
				double inset = width;
				bottom = inset;
				right = inset;
				top = inset;
				left = inset;
			}
			return new double[]
			{
				left,
				top,
				right,
				bottom
			};
		}
	}
}
