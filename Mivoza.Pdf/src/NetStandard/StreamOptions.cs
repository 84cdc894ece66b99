/*
 * Extends VectorInfo with two int properties and two methods that take three ints, a NodeAttribute
 * and a StoreScope and return a StoreScope.
 */
namespace Mivoza.Pdf.NetStandard
{
	internal interface StreamOptions : VectorInfo
	{
		int ViewPackage { get; }
		int NavigateContext { get; }
		/// <summary>
		/// The signature is the same as VectorInfo.ResolveTemplate, so one public method implements
		/// both declarations.
		/// </summary>
		NodeAttribute ResolveTemplate(int address, int previousAddress);
		StoreScope OrderLine(int address, int previousAddress, int outputMap, NodeAttribute containerSet, StoreScope variableEnabled);
		StoreScope ReduceEmulator(int address, int previousAddress, int outputMap, NodeAttribute containerSet, StoreScope variableEnabled);
	}
}
