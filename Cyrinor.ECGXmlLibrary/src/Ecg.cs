/*
 * Describes an ECG recording: waveform kind, timing, lead count, sample type, filters, wear
 * position and the lead data. WaveformType, NumberOfLeads, SamplingFrequency and LeadData carry
 * [Required], and the rest may be null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Cyrinor.ECGXmlLibrary
{
    public partial class Ecg : Model
    {
        [Required]
        public WaveformType? WaveformType { get; set; }
        public Int32? WaveformStartTime { get; set; }
        [Required]
        public Int32? NumberOfLeads { get; set; }
        public SampleType? SampleType { get; set; }
        public Frequency HighPassFilter { get; set; }
        public Frequency LowPassFilter { get; set; }
        public ACFilter? ACFilter { get; set; }
        [Required]
        public Frequency SamplingFrequency { get; set; }
        public WearPosition? WearPosition { get; set; }
        public AtrialFibrillation? AtrialFibrillation { get; set; }
        [Required]
        public LeadData LeadData { get; set; }
    }
}
