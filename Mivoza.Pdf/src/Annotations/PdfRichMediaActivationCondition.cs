namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// When a rich media annotation is activated.
	/// </summary>
	public enum PdfRichMediaActivationCondition
	{
		ExplicitActivation = 0,
		PageOpen = 1,
		PageVisible = 2
	}
}
