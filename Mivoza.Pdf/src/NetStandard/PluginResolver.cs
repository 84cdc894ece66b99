/*
 * Explicit bit patterns; shift binds tighter than |, so address is 8 | 1 = 9.
 */
using System.Runtime.CompilerServices;

namespace Mivoza.Pdf.NetStandard
{
	internal enum PluginResolver
	{
		address = 1 << 3 | 1,
		previousAddress = 1 << 3 | 1 << 2,
		outputMap =  1 << 12,
		containerSet = 1 << 8,
		variableEnabled = containerSet | 1,
		/// <summary>
		/// variableEnabled is 256 | 1 = 257, so this member is 258.
		/// </summary>
		parentContainer = variableEnabled + 1,
		idHandle = 1 << 12 | 1
	}
}
