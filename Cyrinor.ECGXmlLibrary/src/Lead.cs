/*
 * Represents one ECG lead: an Id attribute and its waveform bytes, which travel as base64 text in
 * a WaveFormData child element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Xml.Linq;
using Cyrinor.ECGXmlLibrary.Utils;

namespace Cyrinor.ECGXmlLibrary
{
    public class Lead : Model
    {
        [Required]
        public LeadId? Id { get; set; }

        [Required]
        public byte[] WaveFormData { get; set; }

        public Lead() { }

        internal Lead(XElement source)
        {
            // Id comes from an attribute of the Lead element, not from a child element.
            Id = XmlUtils.GetEnum<LeadId>(source.Attribute(XName.Get("Id", "")));
            var wave = source.Element(XName.Get("WaveFormData", ""));
            if (wave != null)
            {
                // Convert.FromBase64String throws FormatException on text that is not valid
                // base64, which ends the whole load.
                WaveFormData = Convert.FromBase64String(wave.Value);
            }
        }

        internal static Lead FromXmlElement(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            return new Lead(element);
        }

        internal override List<object> ToXElementContent()
        {
            var result = new List<object>{
                XmlUtils.NewAttribute("Id", Id),
            };

            // A null WaveFormData writes no WaveFormData element, matching a load where that
            // element was absent.
            if (WaveFormData != null)
            {
                result.Add(XmlUtils.NewElement("WaveFormData", Convert.ToBase64String(WaveFormData)));
            }

            return result;
        }
    }
}
