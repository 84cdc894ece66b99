namespace Mivoza.Pdf.NetStandard
{
	internal enum TemplateInfo
	{
		/// <summary>
		/// Values start at 2 and run to 5.
		/// </summary>
		address = 2,
		previousAddress,
		outputMap,
		containerSet
	}
}
