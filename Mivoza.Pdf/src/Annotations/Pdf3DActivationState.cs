namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// The state of the 3D artwork when the annotation is activated.
	/// </summary>
	public enum Pdf3DActivationState
	{
		Instantiated = 0,
		Live = 1
	}
}
