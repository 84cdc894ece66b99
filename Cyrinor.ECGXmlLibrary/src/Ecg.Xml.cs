/*
 * Maps the waveform header and lead data of an ECG record to and from XML. Enums and integers come
 * from named child elements. The two filter frequencies and the sampling frequency go through
 * Frequency.FromXmlElement, which returns null when an element is missing, and LeadData goes
 * through its own factory. ToXElementContent writes the eleven members back as child elements.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Cyrinor.ECGXmlLibrary.Utils;

namespace Cyrinor.ECGXmlLibrary
{
    public partial class Ecg
    {
        public Ecg()
        {
        }

        internal Ecg(XElement source)
        {
            this.WaveformType = source.Element("WaveformType").GetEnum<WaveformType>();
            this.WaveformStartTime = source.Element("WaveformStartTime").GetInt();
            // NumberOfLeads is read as given, and nothing here compares it with the leads actually
            // present in LeadData.
            this.NumberOfLeads = source.Element("NumberOfLeads").GetInt();
            this.SampleType = source.Element("SampleType").GetEnum<SampleType>();
            // The high-pass, low-pass and sampling values share the Frequency type. Each is an
            // element with an integer text value and a Units attribute.
            this.HighPassFilter = Frequency.FromXmlElement(source.Element("HighPassFilter"));
            this.LowPassFilter = Frequency.FromXmlElement(source.Element("LowPassFilter"));
            this.ACFilter = source.Element("ACFilter").GetEnum<ACFilter>();
            this.SamplingFrequency = Frequency.FromXmlElement(source.Element("SamplingFrequency"));
            this.WearPosition = source.Element("WearPosition").GetEnum<WearPosition>();
            this.AtrialFibrillation = source.Element("AtrialFibrillation").GetEnum<AtrialFibrillation>();
            // LeadData is read last here but written before AtrialFibrillation. Reading looks
            // children up by name, so the differing order still round-trips.
            this.LeadData = LeadData.FromXmlElement(source.Element("LeadData"));
        }

        internal static Ecg FromXmlElement(XElement element)
        {
            if (element != null) return new Ecg(element);
            return null;
        }

        internal override List<object> ToXElementContent()
        {
            return new List<object>()
            {
                XmlUtils.NewElement<WaveformType?>("WaveformType", this.WaveformType),
                XmlUtils.NewElement<Int32?>("WaveformStartTime", this.WaveformStartTime),
                XmlUtils.NewElement<Int32?>("NumberOfLeads", this.NumberOfLeads),
                XmlUtils.NewElement<SampleType?>("SampleType", this.SampleType),
                XmlUtils.NewElement<Frequency>("HighPassFilter", this.HighPassFilter),
                XmlUtils.NewElement<Frequency>("LowPassFilter", this.LowPassFilter),
                XmlUtils.NewElement<ACFilter?>("ACFilter", this.ACFilter),
                XmlUtils.NewElement<Frequency>("SamplingFrequency", this.SamplingFrequency),
                XmlUtils.NewElement<WearPosition?>("WearPosition", this.WearPosition),
                XmlUtils.NewElement<LeadData>("LeadData", this.LeadData),
                XmlUtils.NewElement<AtrialFibrillation?>("AtrialFibrillation", this.AtrialFibrillation)
            };
        }
    }
}
