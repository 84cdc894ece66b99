namespace Mivoza.Pdf.Graphics.OptionalContent
{
	/// <summary>
	/// When an optional content group is exported.
	/// </summary>
	public enum PdfOptionalContentGroupExportState
	{
		ExportWhenVisible = 0,
		AlwaysExport = 1,
		NeverExport = 2
	}
}
