namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// How the animation of a 3D artwork is played.
	/// </summary>
	public enum Pdf3DAnimationStyle
	{
		None = 0,
		Linear = 1,
		Oscillating = 2
	}
}
