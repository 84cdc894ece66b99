namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// The format of form data imported or exported.
	/// </summary>
	public enum PdfFormDataFormat
	{
		FDF = 0,
		XFDF = 1,
		XML = 2
	}
}
