/*
 * Groups eight optional readings, each stored as a Measure with its own value and unit types, and
 * maps each property to a child element of the same name. Loading calls each Measure's
 * FromXmlElement, which returns null for an absent element, so missing readings stay null. Writing
 * emits them back in a fixed order. In SingleLeadExam the same Measures instance can also be
 * referenced by an Original built on load, so changes made through one are seen through the other.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Xml.Linq;
using Cyrinor.ECGXmlLibrary.Utils;

namespace Cyrinor.ECGXmlLibrary
{
    public class Measures : Model
    {
        // All elements in Measures are optional
        public Measure<float, WeightUnits> Weight { get; set; }
        public Measure<float, HeightUnits> Height { get; set; }
        /// <summary>
        /// Systolic and diastolic pressure share the same int value type and unit enum, so only the
        /// element name tells them apart.
        /// </summary>
        public Measure<int, BloodPressureUnits> SystolicBP { get; set; }
        public Measure<int, BloodPressureUnits> DiastolicBP { get; set; }
        public Measure<int, SP02Units> SP02 { get; set; }
        public Measure<float, TemperatureUnits> BodyTemperature { get; set; }
        public Measure<float, PulseWaveVelocityUnits> PulseWaveVelocity { get; set; }
        public Measure<float, VO2MaxUnits> VO2Max { get; set; }

        public Measures() { }

        internal Measures(XElement source)
        {
            Weight = Measure<float, WeightUnits>.FromXmlElement(source.Element(XName.Get("Weight", "")));
            Height = Measure<float, HeightUnits>.FromXmlElement(source.Element(XName.Get("Height", "")));
            SystolicBP = Measure<int, BloodPressureUnits>.FromXmlElement(source.Element(XName.Get("SystolicBP", "")));
            DiastolicBP = Measure<int, BloodPressureUnits>.FromXmlElement(source.Element(XName.Get("DiastolicBP", "")));
            SP02 = Measure<int, SP02Units>.FromXmlElement(source.Element(XName.Get("SP02", "")));
            BodyTemperature = Measure<float, TemperatureUnits>.FromXmlElement(source.Element(XName.Get("BodyTemperature", "")));
            PulseWaveVelocity = Measure<float, PulseWaveVelocityUnits>.FromXmlElement(source.Element(XName.Get("PulseWaveVelocity", "")));
            VO2Max = Measure<float, VO2MaxUnits>.FromXmlElement(source.Element(XName.Get("VO2Max", "")));
        }

        internal static Measures FromXmlElement(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            return new Measures(element);
        }

        internal override List<object> ToXElementContent()
        {
                // This order sets the element order in the output and has to suit the schema that
                // FromXml validates against.
                return new List<object> {
                            XmlUtils.NewElement("Weight", Weight),
                            XmlUtils.NewElement("Height", Height),
                            XmlUtils.NewElement("SystolicBP", SystolicBP),
                            XmlUtils.NewElement("DiastolicBP", DiastolicBP),
                            XmlUtils.NewElement("SP02", SP02),
                            XmlUtils.NewElement("BodyTemperature", BodyTemperature),
                            XmlUtils.NewElement("PulseWaveVelocity", PulseWaveVelocity),
                            XmlUtils.NewElement("VO2Max", VO2Max),
                        };
        }

    }
}
