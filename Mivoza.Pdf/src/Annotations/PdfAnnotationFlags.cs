using System;
namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// The flags of an annotation (the /F entry).
	/// </summary>
	[Flags]
	public enum PdfAnnotationFlags
	{
		Invisible = 1,
		Hidden = 2,
		Print = 4,
		NoZoom = 8,
		NoRotate = 16,
		NoView = 32,
		ReadOnly = 64,
		Locked = 128,
		ToggleNoView = 256,
		LockedContents = 512
	}
}
