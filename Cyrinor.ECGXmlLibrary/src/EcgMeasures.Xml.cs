/*
 * Converts the set of ECG interval, rate, blood-pressure, axis and amplitude measurements between
 * XML and objects. Each single-valued measure is a child element parsed by the matching generic
 * measure type's FromXmlElement, which returns null when the element is missing. QTC is the one
 * repeatable measure and is gathered into a list. Writing emits the single measures in a fixed
 * order and then one QTC element per list item, so in the produced XML every QTC element follows
 * SokolowLyon.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Cyrinor.ECGXmlLibrary.Utils;

namespace Cyrinor.ECGXmlLibrary
{
    public partial class EcgMeasures
    {
        public EcgMeasures()
        {
        }

        internal EcgMeasures(XElement source)
        {
            this.QRSDuration = EcgMeasure<Int32, EcgIntervalUnits>.FromXmlElement(source.Element("QRSDuration"));
            this.PDuration = EcgMeasure<Int32, EcgIntervalUnits>.FromXmlElement(source.Element("PDuration"));
            this.QTDuration = EcgMeasure<Int32, EcgIntervalUnits>.FromXmlElement(source.Element("QTDuration"));
            this.PRInterval = EcgMeasure<Int32, EcgIntervalUnits>.FromXmlElement(source.Element("PRInterval"));
            this.QTInterval = EcgMeasure<Int32, EcgIntervalUnits>.FromXmlElement(source.Element("QTInterval"));
            // The list is created even when no QTC element exists, so after reading QTC is never
            // null, only possibly empty.
            this.QTC = new List<EcgMeasureWithAlgorithm<Int32, EcgIntervalUnits, QTCAlgorithm>>();
            // Descendants matches QTC elements at any depth below this element, not only the
            // direct children that Element finds for the other measures.
            foreach (var item in source.Descendants("QTC"))
            {
                // Each item here is non-null, so FromXmlElement always builds an object. Duplicate
                // algorithms are accepted at this stage and are rejected only by
                // RecursiveValidate.
                this.QTC.Add(EcgMeasureWithAlgorithm<Int32, EcgIntervalUnits, QTCAlgorithm>.FromXmlElement(item));
            }
            this.VentricularRate = EcgMeasure<Int32, HeartRateUnits>.FromXmlElement(source.Element("VentricularRate"));
            this.AtrialRate = EcgMeasure<Int32, HeartRateUnits>.FromXmlElement(source.Element("AtrialRate"));
            this.HeartRate = EcgMeasure<Int32, HeartRateUnits>.FromXmlElement(source.Element("HeartRate"));
            this.SystolicBP = EcgMeasure<Int32, BloodPressureUnits>.FromXmlElement(source.Element("SystolicBP"));
            this.DiastolicBP = EcgMeasure<Int32, BloodPressureUnits>.FromXmlElement(source.Element("DiastolicBP"));
            this.PAxis = EcgMeasure<Int32, AngleUnits>.FromXmlElement(source.Element("PAxis"));
            this.RAxis = EcgMeasure<Int32, AngleUnits>.FromXmlElement(source.Element("RAxis"));
            this.TAxis = EcgMeasure<Int32, AngleUnits>.FromXmlElement(source.Element("TAxis"));
            // QRSCount is the one measure without units, so it uses EcgMeasureNoUnits and reads no
            // Units attribute.
            this.QRSCount = EcgMeasureNoUnits<Int32>.FromXmlElement(source.Element("QRSCount"));
            this.Qonset = EcgMeasure<Int32, EcgIntervalUnits>.FromXmlElement(source.Element("Qonset"));
            this.Qoffset = EcgMeasure<Int32, EcgIntervalUnits>.FromXmlElement(source.Element("Qoffset"));
            this.Ponset = EcgMeasure<Int32, EcgIntervalUnits>.FromXmlElement(source.Element("Ponset"));
            this.Poffset = EcgMeasure<Int32, EcgIntervalUnits>.FromXmlElement(source.Element("Poffset"));
            this.SokolowLyon = EcgMeasure<Int32, LeadAmplitudeUnits>.FromXmlElement(source.Element("SokolowLyon"));
        }

        internal static EcgMeasures FromXmlElement(XElement element)
        {
            if (element != null) return new EcgMeasures(element);
            return null;
        }

        internal override List<object> ToXElementContent()
        {
            // The order of this list fixes the output order. Reading goes by name, so reordering
            // it changes the XML layout but not what is parsed back.
            List<Object> listo = new List<object>()
            {
                XmlUtils.NewElement<EcgMeasure<Int32, EcgIntervalUnits>>("QRSDuration", this.QRSDuration),
                XmlUtils.NewElement<EcgMeasure<Int32, EcgIntervalUnits>>("PDuration", this.PDuration),
                XmlUtils.NewElement<EcgMeasure<Int32, EcgIntervalUnits>>("QTDuration", this.QTDuration),
                XmlUtils.NewElement<EcgMeasure<Int32, EcgIntervalUnits>>("PRInterval", this.PRInterval),
                XmlUtils.NewElement<EcgMeasure<Int32, EcgIntervalUnits>>("QTInterval", this.QTInterval),
                XmlUtils.NewElement<EcgMeasure<Int32, HeartRateUnits>>("VentricularRate", this.VentricularRate),
                XmlUtils.NewElement<EcgMeasure<Int32, HeartRateUnits>>("AtrialRate", this.AtrialRate),
                XmlUtils.NewElement<EcgMeasure<Int32, HeartRateUnits>>("HeartRate", this.HeartRate),
                XmlUtils.NewElement<EcgMeasure<Int32, BloodPressureUnits>>("SystolicBP", this.SystolicBP),
                XmlUtils.NewElement<EcgMeasure<Int32, BloodPressureUnits>>("DiastolicBP", this.DiastolicBP),
                XmlUtils.NewElement<EcgMeasure<Int32, AngleUnits>>("PAxis", this.PAxis),
                XmlUtils.NewElement<EcgMeasure<Int32, AngleUnits>>("RAxis", this.RAxis),
                XmlUtils.NewElement<EcgMeasure<Int32, AngleUnits>>("TAxis", this.TAxis),
                XmlUtils.NewElement<EcgMeasureNoUnits<Int32>>("QRSCount", this.QRSCount),
                XmlUtils.NewElement<EcgMeasure<Int32, EcgIntervalUnits>>("Qonset", this.Qonset),
                XmlUtils.NewElement<EcgMeasure<Int32, EcgIntervalUnits>>("Qoffset", this.Qoffset),
                XmlUtils.NewElement<EcgMeasure<Int32, EcgIntervalUnits>>("Ponset", this.Ponset),
                XmlUtils.NewElement<EcgMeasure<Int32, EcgIntervalUnits>>("Poffset", this.Poffset),
                XmlUtils.NewElement<EcgMeasure<Int32, LeadAmplitudeUnits>>("SokolowLyon", this.SokolowLyon),
            };
            // A null list writes no QTC elements, and so does an empty one. Reading either result
            // back produces an empty list.
            if (this.QTC != null)
                foreach (var item in this.QTC)
                {
                    // Each item becomes its own element named QTC, matching the repeated elements
                    // the constructor gathers.
                    listo.Add(XmlUtils.NewElement<EcgMeasureWithAlgorithm<Int32, EcgIntervalUnits, QTCAlgorithm>>("QTC", item));
                }
            return listo;

        }
    }
}
