namespace Mivoza.Pdf.NetStandard
{
	internal enum PathEditor
	{
		address,
		previousAddress,
		outputMap,
		containerSet,
		variableEnabled,
		parentContainer,
		idHandle,
		/// <summary>
		/// Set to 8 explicitly, so 7 has no name here.
		/// </summary>
		parentWindow = 8
	}
}
