/*
 * Holds the measurements of one ECG as nullable measure objects plus a list of QTC values. It adds
 * one validation rule: no two QTC entries may share an algorithm. This duplicate check runs before
 * the base validation.
 */
using System;
using System.Collections.Generic;

namespace Cyrinor.ECGXmlLibrary
{
    public partial class EcgMeasures: Model
    {
        public EcgMeasure<Int32, EcgIntervalUnits> QRSDuration { get; set; }
        public EcgMeasure<Int32, EcgIntervalUnits> PDuration { get; set; }
        public EcgMeasure<Int32, EcgIntervalUnits> QTDuration { get; set; }
        public EcgMeasure<Int32, EcgIntervalUnits> PRInterval { get; set; }
        public EcgMeasure<Int32, EcgIntervalUnits> QTInterval { get; set; }
        public List<EcgMeasureWithAlgorithm<Int32, EcgIntervalUnits, QTCAlgorithm>> QTC { get; set; }
        public EcgMeasure<Int32, HeartRateUnits> VentricularRate { get; set; }
        public EcgMeasure<Int32, HeartRateUnits> AtrialRate { get; set; }
        public EcgMeasure<Int32, HeartRateUnits> HeartRate { get; set; }
        public EcgMeasure<Int32, BloodPressureUnits> SystolicBP { get; set; }
        public EcgMeasure<Int32, BloodPressureUnits> DiastolicBP { get; set; }
        public EcgMeasure<Int32, AngleUnits> PAxis { get; set; }
        public EcgMeasure<Int32, AngleUnits> RAxis { get; set; }
        public EcgMeasure<Int32, AngleUnits> TAxis { get; set; }
        public EcgMeasureNoUnits<Int32> QRSCount { get; set; }
        public EcgMeasure<Int32, EcgIntervalUnits> Qonset { get; set; }
        public EcgMeasure<Int32, EcgIntervalUnits> Qoffset { get; set; }
        public EcgMeasure<Int32, EcgIntervalUnits> Ponset { get; set; }
        public EcgMeasure<Int32, EcgIntervalUnits> Poffset { get; set; }
        public EcgMeasure<Int32, LeadAmplitudeUnits> SokolowLyon { get; set; }

        /// <summary>
        /// Compares each QTC entry with the entries kept so far, so the work grows with the square
        /// of the list length. The first repeated Algorithm throws a plain Exception, and
        /// base.RecursiveValidate is then not reached. Example: with algorithms A, B, A, the first
        /// two entries are kept and the third throws because it matches the first.
        /// </summary>
        internal override void RecursiveValidate()
        {
            var alreadyExistingAlgs = new List<EcgMeasureWithAlgorithm<Int32, EcgIntervalUnits, QTCAlgorithm>>();
            if (QTC != null)
                foreach (var qtcMeasure in QTC)
                {
                    var addMeasure = true;
                    foreach (var alreadyExistingMeasure in alreadyExistingAlgs)
                    {
                        // Nullable equality treats two null Algorithm values as equal, so two QTC
                        // entries without an algorithm also count as duplicates.
                        if (alreadyExistingMeasure.Algorithm == qtcMeasure.Algorithm)
                        {
                            addMeasure = false;
                            throw new Exception("QTC algoritms duplicate");
                        }
                    }
                    if (addMeasure) alreadyExistingAlgs.Add(qtcMeasure);
                }
            // Runs only when the QTC list holds no duplicates, which includes a null or empty
            // list.
            base.RecursiveValidate();
        }
    }
}
