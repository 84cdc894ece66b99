/*
 * Draws the visible appearance of a signature field's widget from that field's signature.
 * BuildAppearance reads the contact info, reason, location and signing time, and writes each
 * non-empty one as a line of 10-point Helvetica into a form object. It wraps that form with an
 * empty companion form inside a 100x100 form and stretches the result into the widget's appearance
 * box under the rotation matrix. It does nothing while the field has no signature.
 */
using System;
using System.Globalization;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
	public class PdfSignatureWidget : PdfFieldWidget
	{
		public PdfSignatureWidget()
		{
		}

		internal PdfSignatureWidget(PdfCosDictionary dictionary) : base(dictionary)
		{
		}
		internal PdfSignatureField SignatureField
		{
			get
			{
				return Field as PdfSignatureField;
			}
		}

		internal override void BuildAppearance()
		{
			if (SignatureField.Signature == null)
			{
				return;
			}
			PdfStandardRectangle rectangle = PageRectangle;
			int rotation = Rotation;
			double width = rectangle.Width;
			double height = rectangle.Height;
			// For quarter-turn rotations the box is drawn unrotated and turned by the Matrix, so
			// width and height swap: a 100x30 rectangle at 90 degrees gives a 30x100 appearance.
			if (rotation == 90 || rotation == 270 || rotation == -90 || rotation == -270)
			{
				double swap = width;
				width = height;
				height = swap;
			}
			NormalAppearance = new PdfAnnotationAppearance(width, height);
			// A zero-sized box keeps its new empty appearance and gets no text.
			if (width == 0.0 || height == 0.0)
			{
				return;
			}
			PdfCosArray pdfCosArray = GetRotationMatrix();
			appearance.ContentStreamContainer[PdfNames.Matrix] = pdfCosArray;
			PdfStandardFont pdfStandardFont = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10.0);
			PdfBrush pdfBrush = new PdfBrush((TextColor != null) ? TextColor : new PdfRgbColor(0, 0, 0));
			string text = string.IsNullOrEmpty(SignatureField.Signature.ContactInfo) ? "" : ("Digitally signed by " + SignatureField.Signature.ContactInfo);
			string text2 = string.IsNullOrEmpty(SignatureField.Signature.Reason) ? "" : ("Reason: " + SignatureField.Signature.Reason);
			string text3 = string.IsNullOrEmpty(SignatureField.Signature.Location) ? "" : ("Location: " + SignatureField.Signature.Location);
			string text4 = "";
			PdfCosString pdfCosString = SignatureField.Signature.SignatureDictionary[PdfNames.M] as PdfCosString;
			if (pdfCosString != null)
			{
				text4 = string.Format(CultureInfo.InvariantCulture, "{0}", PdfValueConverter.ParseDate(pdfCosString.Value));
			}
			double signedByWidth = pdfStandardFont.GetTextWidth(text);
			double reasonWidth = pdfStandardFont.GetTextWidth(text2);
			double locationWidth = pdfStandardFont.GetTextWidth(text3);
			double dateWidth = pdfStandardFont.GetTextWidth(text4);
			// The form is as wide as the longest line plus 1 point of margin on each side and 40
			// points tall, enough room for four 10-point lines.
			double textWidth = Math.Max(Math.Max(Math.Max(signedByWidth, reasonWidth), locationWidth), dateWidth) + 2.0;
			PdfFormXObject pdfFormXObject = new PdfFormXObject(textWidth, 40.0);
			pdfFormXObject.ContentStreamContainer[PdfNames.Name] = new PdfCosName("/n2");
			// Lines start at y 1 and step by 10, so four lines sit at 1, 11, 21 and 31; an empty
			// line is skipped and the next one takes its place.
			double y = 1.0;
			if (text != "")
			{
				pdfFormXObject.Graphics.DrawString(text, pdfStandardFont, pdfBrush, 1.0, y);
				y += 10.0;
			}
			if (text2 != "")
			{
				pdfFormXObject.Graphics.DrawString(text2, pdfStandardFont, pdfBrush, 1.0, y);
				y += 10.0;
			}
			if (text3 != "")
			{
				pdfFormXObject.Graphics.DrawString(text3, pdfStandardFont, pdfBrush, 1.0, y);
				y += 10.0;
			}
			if (text4 != "")
			{
				pdfFormXObject.Graphics.DrawString(text4, pdfStandardFont, pdfBrush, 1.0, y);
				y += 10.0;
			}
			PdfFormXObject pdfFormXObject2 = new PdfFormXObject(textWidth, 40.0);
			pdfFormXObject2.ContentStreamContainer[PdfNames.Name] = new PdfCosName("/n0");
			PdfFormXObject pdfFormXObject3 = new PdfFormXObject(100.0, 100.0);
			// Both forms are scaled to 100x100 and the result is scaled again into the widget box,
			// so the text stretches with the shape of the box.
			pdfFormXObject3.Graphics.DrawFormXObject(pdfFormXObject2, 0.0, 0.0, pdfFormXObject3.Width, pdfFormXObject3.Height);
			pdfFormXObject3.Graphics.DrawFormXObject(pdfFormXObject, 0.0, 0.0, pdfFormXObject3.Width, pdfFormXObject3.Height);
			appearance.Graphics.DrawFormXObject(pdfFormXObject3, 0.0, 0.0, width, height);
		}
	}
}
