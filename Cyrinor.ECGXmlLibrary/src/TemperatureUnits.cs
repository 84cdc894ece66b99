/*
 * Temperature units that XML writes as degree symbols, while Undefined keeps its name.
 */
using System.Xml.Serialization;

namespace Cyrinor.ECGXmlLibrary
{
	public enum TemperatureUnits
	{
        /// <summary>
        /// With no XmlEnum attribute, XmlSerializer reads and writes this member by its own name.
        /// </summary>
        Undefined,

		[XmlEnum("°C")]
		Celsius,

		[XmlEnum("°F")]
        Fahrenheit
	}
}
