namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Hatch patterns of a hatch brush.
	/// </summary>
	public enum PdfHatchBrushStyle
	{
		Horizontal,
		Vertical,
		ForwardDiagonal,
		BackwardDiagonal,
		Cross,
		DiagonalCross,
		CheckerBoard,
		SmallCircle,
		LargeCircle,
		SmallDiamond,
		LargeDiamond,
		SmallDisc,
		LargeDisc
	}
}
