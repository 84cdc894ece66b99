/*
 * Carries six scalar sampling fields, one of them a nested Amplitude, plus a list of leads, and
 * maps them to and from XML. The scalars map to child elements by name. The leads are read and
 * written as repeated Lead elements placed directly after the scalar fields, with no wrapping list
 * element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Xml.Linq;
using Cyrinor.ECGXmlLibrary.Utils;

namespace Cyrinor.ECGXmlLibrary
{
    public class LeadData : Model
    {

        [Required]
        public int? LeadBytePerSampleChannel { get; set; }

        [Required]
        public int? LeadBytePerChannel { get; set; }

        [Required]
        public int? LeadSamplePerSec { get; set; }

        [Required]
        public int? LeadSamplesCount { get; set; }

        /// <summary>
        /// This is a nested Model, so Model's recursive validation and load marking reach it,
        /// unlike the Lead entries held in the list below.
        /// </summary>
        [Required]
        public Amplitude LeadAmplitudeUnitsPerBit { get; set; }

        [Required]
        public int? LeadCount { get; set; }

        [Required]
        public List<Lead> Lead { get; set; }


        public LeadData() { }

        internal LeadData(XElement source)
        {
            LeadBytePerSampleChannel = XmlUtils.GetInt(source.Element(XName.Get("LeadBytePerSampleChannel", "")));
            LeadBytePerChannel = XmlUtils.GetInt(source.Element(XName.Get("LeadBytePerChannel", "")));
            LeadSamplePerSec = XmlUtils.GetInt(source.Element(XName.Get("LeadSamplePerSec", "")));
            LeadSamplesCount = XmlUtils.GetInt(source.Element(XName.Get("LeadSamplesCount", "")));
            LeadAmplitudeUnitsPerBit = Amplitude.FromXmlElement(source.Element(XName.Get("LeadAmplitudeUnitsPerBit", "")));
            LeadCount = XmlUtils.GetInt(source.Element(XName.Get("LeadCount", "")));

            // The list is always created on load, so it is empty, never null, when no Lead
            // elements exist.
            Lead = new List<Lead>();
            // Descendants collects every element named Lead at any depth under this element, in
            // document order, not only direct children.
            foreach (var l in source.Descendants(XName.Get("Lead", "")))
            {
                Lead.Add(Cyrinor.ECGXmlLibrary.Lead.FromXmlElement(l));
            }
        }

        internal static LeadData FromXmlElement(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            return new LeadData(element);
        }

        internal override List<object> ToXElementContent()
        {
            var result = new List<object> {
                            XmlUtils.NewElement("LeadBytePerSampleChannel", LeadBytePerSampleChannel),
                            XmlUtils.NewElement("LeadBytePerChannel", LeadBytePerChannel),
                            XmlUtils.NewElement("LeadSamplePerSec", LeadSamplePerSec),
                            XmlUtils.NewElement("LeadSamplesCount", LeadSamplesCount),
                            XmlUtils.NewElement("LeadAmplitudeUnitsPerBit", LeadAmplitudeUnitsPerBit),
                            XmlUtils.NewElement("LeadCount", LeadCount),
                        };

            // Each lead becomes its own Lead element after LeadCount; nothing here compares
            // LeadCount with the number of entries, so the two can differ.
            if (Lead != null) {
                foreach (var l in Lead) {
                    result.Add(XmlUtils.NewElement("Lead", l));                
                }
            }

            return result;
        }

    }
}
