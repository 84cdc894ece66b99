/*
 * Checks the single-lead exam XML mapping in both directions. One fully populated exam is built
 * fresh for each test, written with ToXml and read back with FromXml. The tests compare values
 * after the round trip and keep the original values when the top-level measures are edited in the
 * XML. They also check that a document missing a required element is refused on reading, and that
 * an exam missing a required member is refused on writing.
 */
using System;
using System.Collections.Generic;
using ValidationException = System.ComponentModel.DataAnnotations.ValidationException;
using System.IO;
using System.Xml.Linq;
using Cyrinor.ECGXmlLibrary;

namespace ECGXmlLibrary.Tests
{
    public class SingleLeadExamTests
    {
        /// <summary>
        /// One fixed timestamp serves as the acquisition, creation, modification and blood-pressure
        /// time, so the round trip can compare times by plain equality.
        /// </summary>
        static readonly DateTime Acquired = new DateTime(2024, 3, 5, 10, 20, 30);

        /// <summary>
        /// Returns a new instance on each call, so a test that changes fields or strips elements
        /// leaves the other tests unaffected. The lead data is kept self-consistent: 1 lead of 4
        /// samples at 2 bytes per sample gives 8 bytes per channel, matching the 8 waveform bytes.
        /// Those bytes include 0, 250 and 255, so the byte values are compared across the full
        /// range.
        /// </summary>
        static SingleLeadExam NewExam()
        {
            return new SingleLeadExam
            {
                PatientDemographics = new PatientDemographics
                {
                    Key = 7, FirstName = "Ada", LastName = "Lovelace", PatientId = "P-42",
                    DateOfBirth = new DateTime(1980, 12, 10), Gender = GenderAttribute.Female,
                    Age = new Age { Value = 43, Units = AgeUnits.Years }, Race = RaceAttribute.Caucasian,
                },
                ExamData = new ExamData
                {
                    DataType = DataType.SingleLead, Priority = Priority.Stat, DepartmentId = 3,
                    AcquisitionDateTime = Acquired, CreationDateTime = Acquired, LastModifyDateTime = Acquired,
                    Drugs = new List<string> { "aspirin", "digoxin" },
                    Technician = new UserGeneralization { UserId = "T1", FamilyName = "Smith" },
                    Device = new AcquiringDevice { Vendor = DeviceVendor.Cyrinor, Serial = "SN-001", DeviceId = 12 },
                },
                Ecg = new Ecg
                {
                    WaveformType = WaveformType.Rhythm, NumberOfLeads = 1, ACFilter = ACFilter._50Hz,
                    SamplingFrequency = new Frequency { Value = 500, Units = FrequencyUnits.Hertz },
                    LeadData = new LeadData
                    {
                        LeadBytePerSampleChannel = 2, LeadBytePerChannel = 8, LeadSamplePerSec = 500, LeadSamplesCount = 4,
                        LeadAmplitudeUnitsPerBit = new Amplitude { Value = 5, Units = LeadAmplitudeUnits.MicroVolts },
                        LeadCount = 1,
                        Lead = new List<Lead> { new Lead { Id = LeadId.II, WaveFormData = new byte[] { 1, 2, 250, 255, 0, 9, 8, 7 } } },
                    },
                },
                Annotations = new Annotations
                {
                    Status = Status.Confirmed, Conclusion = "Sinus rhythm",
                    Measures = new EcgMeasures
                    {
                        HeartRate = new EcgMeasure<int, HeartRateUnits> { SourceType = SourceType.Device, Value = 72, Units = HeartRateUnits.Bpm },
                        QTC = new List<EcgMeasureWithAlgorithm<int, EcgIntervalUnits, QTCAlgorithm>>
                        {
                            new EcgMeasureWithAlgorithm<int, EcgIntervalUnits, QTCAlgorithm> { SourceType = SourceType.Device, Value = 410, Units = EcgIntervalUnits.Milliseconds, Algorithm = QTCAlgorithm.Bazett },
                        },
                    },
                },
                Measures = new Measures
                {
                    SystolicBP = new Measure<int, BloodPressureUnits> { AcquisitionDateTime = Acquired, SourceType = SourceType.User, Value = 120, Units = BloodPressureUnits.MillimetreOfMercury, DeviceSerial = "BP-9" },
                },
            };
        }

        [Fact]
        public void ExamWrittenWithToXmlReadsBackWithItsValues()
        {
            // A full write-then-read cycle; each assertion below picks one value from a different
            // part of the exam.
            var read = SingleLeadExam.FromXml(NewExam().ToXml());

            Assert.Equal(7, read.PatientDemographics.Key);
            Assert.Equal("Lovelace", read.PatientDemographics.LastName);
            // DateOfBirth is nullable, and only its date part is compared, so a time component
            // added while writing would not fail the test.
            Assert.Equal(new DateTime(1980, 12, 10), read.PatientDemographics.DateOfBirth.Value.Date);
            Assert.Equal(GenderAttribute.Female, read.PatientDemographics.Gender);
            Assert.Equal(43, read.PatientDemographics.Age.Value);
            Assert.Equal(AgeUnits.Years, read.PatientDemographics.Age.Units);
            Assert.Equal(DataType.SingleLead, read.ExamData.DataType);
            Assert.Equal(Priority.Stat, read.ExamData.Priority);
            Assert.Equal(Acquired, read.ExamData.AcquisitionDateTime);
            Assert.Equal(new[] { "aspirin", "digoxin" }, read.ExamData.Drugs);
            Assert.Equal("Smith", read.ExamData.Technician.FamilyName);
            Assert.Equal("SN-001", read.ExamData.Device.Serial);
            Assert.Equal(ACFilter._50Hz, read.Ecg.ACFilter);
            Assert.Equal(500, read.Ecg.SamplingFrequency.Value);
            Assert.Equal(LeadAmplitudeUnits.MicroVolts, read.Ecg.LeadData.LeadAmplitudeUnitsPerBit.Units);
            // Assert.Single fails unless exactly one lead came back and returns that lead for the
            // Id check.
            Assert.Equal(LeadId.II, Assert.Single(read.Ecg.LeadData.Lead).Id);
            Assert.Equal(new byte[] { 1, 2, 250, 255, 0, 9, 8, 7 }, read.Ecg.LeadData.Lead[0].WaveFormData);
            Assert.Equal(72, read.Annotations.Measures.HeartRate.Value);
            Assert.Equal(QTCAlgorithm.Bazett, Assert.Single(read.Annotations.Measures.QTC).Algorithm);
            Assert.Equal(120, read.Measures.SystolicBP.Value);
            Assert.Equal("BP-9", read.Measures.SystolicBP.DeviceSerial);
        }

        [Fact]
        public void OriginalStoredInTheDocumentKeepsItsValuesWhenTheMeasuresWereEdited()
        {
            // The document comes from an exam that was already read once and then written again.
            // Only its SystolicBP is then changed from 120 to 130, and the read exam must show 130
            // in Measures while Original still holds 120.
            var doc = XElement.Parse(SingleLeadExam.FromXml(NewExam().ToXml()).ToXml());
            // XElement.Element only looks at direct children of the root, so this edits the
            // top-level Measures and not the Measures element nested under Annotations.
            doc.Element("Measures").Element("SystolicBP").Value = "130";

            var read = SingleLeadExam.FromXml(doc.ToString());

            Assert.Equal(130, read.Measures.SystolicBP.Value);
            Assert.Equal(120, read.Original.Measures.SystolicBP.Value);
        }

        [Fact]
        public void DocumentMissingARequiredElementIsRefused()
        {
            var doc = XElement.Parse(NewExam().ToXml());
            // SamplingFrequency is removed from the Ecg element. FromXml must then raise
            // InvalidDataException, and its message must contain "validation failed".
            doc.Element("Ecg").Element("SamplingFrequency").Remove();

            var error = Assert.Throws<InvalidDataException>(() => SingleLeadExam.FromXml(doc.ToString()));
            Assert.Contains("validation failed", error.Message);
        }

        [Fact]
        public void ExamMissingARequiredMemberIsNotWritten()
        {
            var exam = NewExam();
            // A null device serial must make ToXml throw the DataAnnotations ValidationException
            // before any XML is returned.
            exam.ExamData.Device.Serial = null;

            Assert.Throws<ValidationException>(() => exam.ToXml());
        }
    }
}
