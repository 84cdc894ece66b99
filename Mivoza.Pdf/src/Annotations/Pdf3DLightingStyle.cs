namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// The lighting of a 3D view.
	/// </summary>
	public enum Pdf3DLightingStyle
	{
		None = 0,
		Artwork = 1,
		White = 2,
		Day = 3,
		Night = 4,
		Hard = 5,
		Primary = 6,
		Blue = 7,
		Red = 8,
		Cube = 9,
		CAD = 10,
		Headlamp = 11
	}
}
