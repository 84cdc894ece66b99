/*
 * Has one real unit, written in XML as "ml/min/kg".
 */
using System.Xml.Serialization;

namespace Cyrinor.ECGXmlLibrary
{
    public enum VO2MaxUnits
    {
        Undefined,

        [XmlEnum("ml/min/kg")]
        MillilitersPerMinutesPerKilogram,
    }
}
