/*
 * Weight units that XML writes as short abbreviations such as "kg" or "lb".
 */
using System.Xml.Serialization;

namespace Cyrinor.ECGXmlLibrary
{
	public enum WeightUnits
	{
        /// <summary>
        /// The zero default; with no XmlEnum attribute, it serializes as its own name.
        /// </summary>
        Undefined,

		[XmlEnum("gr")]
		Grams,

        [XmlEnum("kg")]
        Kilogram,

		[XmlEnum("oz")]
        Ounce,

        [XmlEnum("lb")]
        Pound,

        [XmlEnum("st")]
        ImperialStone,
	}
}
