using System;

namespace Mivoza.Pdf.Redaction
{
	/// <summary>
	/// Specifies one or more types of content to redact.
	/// </summary>
	[Flags]
	public enum PdfContentRedactType
	{
		/// <summary>
		/// Specifies to redact text.
		/// </summary>
		Text = 1,
		/// <summary>
		/// Specifies to redact images.
		/// </summary>
		Image = 2
	}
}
