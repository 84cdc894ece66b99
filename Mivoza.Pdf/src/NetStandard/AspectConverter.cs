/*
 * Holds eight internal ushort constants numbered 1 through 8, with no state or behaviour.
 */
namespace Mivoza.Pdf.NetStandard
{
	/// <summary>
	/// Содержит константы для настроек таблиц шрифтов Otf
	/// </summary>
	internal class AspectConverter
	{
		/// <summary>
		/// Each value is distinct and they run without gaps, so no two names share a number.
		/// </summary>
		internal const ushort address = 1;

		internal const ushort previousAddress = 2;

		internal const ushort outputMap = 3;
		internal const ushort containerSet = 4;

		internal const ushort variableEnabled = 5;

		internal const ushort parentContainer = 6;

		internal const ushort idHandle = 7;
		internal const ushort parentWindow = 8;
	}
}
