/*
 * Names each kind of annotation with a fixed integer, and Unknown takes the default 0.
 */
namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// The type of an annotation.
	/// </summary>
	public enum PdfAnnotationType
	{
		Unknown = 0,
		Text = 1,
		Link = 2,
		FreeText = 3,
		Line = 4,
		Square = 5,
		Circle = 6,
		Polygon = 7,
		Polyline = 8,
		TextMarkup = 9,
		RubberStamp = 10,
		Ink = 11,
		Popup = 12,
		FileAttachment = 13,
		Sound = 14,
		Movie = 15,
		Widget = 16,
		Screen = 17,
		PrinterMark = 18,
		TrapNet = 19,
		Watermark = 20,
		/// <summary>
		/// An identifier cannot start with a digit, so 3D takes a leading underscore.
		/// </summary>
		_3D = 21,
		Redaction = 22,
		RichMedia = 23,
		CloudSquare = 24,
		CloudCircle = 25,
		CloudPolygon = 26
	}
}
