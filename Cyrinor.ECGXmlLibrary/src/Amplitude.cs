/*
 * Maps an integer amplitude and its unit to and from XML: the element's text becomes Value and its
 * Units attribute becomes Units, and ToXElementContent hands back the same pair as a text node and
 * an attribute for the caller to wrap.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Xml.Linq;
using Cyrinor.ECGXmlLibrary.Utils;

namespace Cyrinor.ECGXmlLibrary
{
    public class Amplitude : Model
    {

        [Required]
        public int? Value { get; set; }

        [Required]
        public LeadAmplitudeUnits? Units { get; set; }

        public Amplitude() { }

        internal Amplitude(XElement source)
        {
            // Value is the element's whole text content, so any text inside child elements is
            // joined into it before parsing.
            Value = XmlUtils.GetInt(source.Value);
            Units = XmlUtils.GetEnum<LeadAmplitudeUnits>(source.Attribute(XName.Get("Units", "")));
        }

        internal static Amplitude FromXmlElement(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            return new Amplitude(element);
        }

        internal override List<object> ToXElementContent()
        {
            return new List<object> {
                            XmlUtils.NewText(Value),
                            XmlUtils.NewAttribute("Units", Units),
                        };
        }
    }
}
