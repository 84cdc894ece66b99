namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// The state of the 3D artwork when the annotation is deactivated.
	/// </summary>
	public enum Pdf3DDeactivationState
	{
		Uninstantiated = 0,
		Instantiated = 1,
		Live = 2
	}
}
