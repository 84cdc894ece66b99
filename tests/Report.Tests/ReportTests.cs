using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Cyrinor.ECG;
using Cyrinor.ECGXmlLibrary;
using Cyrinor.ECG.Tests;
using Cyrinor.PDF;

namespace Cyrinor.Report.Tests
{
    public class ReportTests
    {
        static (string text, int pages) Report(byte[] scp, PDFCore.Settings settings, string config = null)
        {
            using (var ms = new MemoryStream())
            {
                PDFCore.ScpToPDF(scp, ms, settings, config ?? Records.ConfigFolder());
                return Records.CheckPdfA3a(Records.Save(ms.ToArray()));
            }
        }

        /// <summary>
        /// Every kind of layout the settings offer (a grid, a grid with rhythm strips, the medians, continuous
        /// strips) gives a PDF/A-3a report holding the patient and the measurements the analysis
        /// stored (HR, intervals, QTc).
        /// </summary>
        [Theory]
        [InlineData(PDFCore.LeadView._3x4, false, 1)]
        [InlineData(PDFCore.LeadView._3x4P1, false, 1)]
        [InlineData(PDFCore.LeadView._3x4, true, 2)]
        [InlineData(PDFCore.LeadView._12COMPLEX, false, 1)]
        [InlineData(PDFCore.LeadView._3x1, false, 1)]
        [InlineData(PDFCore.LeadView._1x1, false, 1)]
        public void ReportOfOneRecordInEachLayout(PDFCore.LeadView layout, bool medianPage, int pages)
        {
            byte[] scp = Records.Analysed();
            var settings = Records.AppSettings(layout);
            settings.AttachMedianPage = medianPage;

            var report = Report(scp, settings);

            Assert.Equal(pages, report.pages);
            Assert.Contains("Lovelace", report.text);
            Assert.Contains("P-42", report.text);
            using (var record = SCP2000.SCPDecode(scp, true))
            {
                Assert.Matches(@"HR/AvgRR:\s+" + record.HeartRate.Value + "/" + record.RRInterval.Value, Regex.Replace(report.text, @"\s+", " "));
                Assert.Contains(record.QRSDuration.Value.ToString(), report.text);
                Assert.Contains(record.QTC_Bazett.Value.ToString(), report.text);
            }
        }

        /// <summary>
        /// Median beats of 1.2 s (600 samples at 500 Hz, as analysers commonly store them) are longer than a
        /// median cell (250 mm / 9 columns, 1.11 s at 25 mm/s): the medians layout 025 PDFHelper.New prints by
        /// default (MEDIAN_3_X_4_R) and the attached median page draw them in their cell on their own page.
        /// </summary>
        [Theory]
        [InlineData(PDFCore.LeadView._12COMPLEX, false, 1)]
        [InlineData(PDFCore.LeadView._3x4, true, 2)]
        public void MediansLongerThanTheirCellStayOnTheirPage(PDFCore.LeadView layout, bool medianPage, int pages)
        {
            byte[] scp;
            using (var record = SCP2000.SCPDecode(Records.Analysed(), true))
            {
                SCP2000.LeadSet avg = record.SCPFetchAVGLeadsSet();
                var longer = new SCP2000.LeadSet(avg.LeadsCount, 600, avg.SamplesDuration_us, avg.SamplesLSB_nV);
                for (int i = 0; i < avg.LeadsCount; i++)
                {
                    short[] data = new short[600];
                    Array.Copy(avg.Samples[i].LeadData, data, avg.SamplesCount);
                    longer.Samples[i] = new SCP2000.SamplesLead(avg.Samples[i].LeadID, data);
                }
                record.SCPPutECG(record.SCPFetchRhythmLeadsSet(), longer);
                scp = record.SCPEncode();
            }
            var settings = Records.AppSettings(layout);
            settings.AttachMedianPage = medianPage;

            var report = Report(scp, settings);

            Assert.Equal(pages, report.pages);
            Assert.Contains("Lovelace", report.text);
        }

        /// <summary>50 mm/s spreads the 10 s of a 3x4 page over two pages.</summary>
        [Fact]
        public void FiftyMillimetresPerSecondGivesTwoPages()
        {
            var settings = Records.AppSettings(PDFCore.LeadView._12x1);
            settings.Speed = PDFCore.PrintSpeed.S50;
            Assert.Equal(2, Report(Records.Analysed(), settings).pages);
        }

        /// <summary>
        /// A list of records (025 PDFHelper.New(exam, List)) becomes one continuous report, its pages (eleven of
        /// rhythm and one custom report) numbered across the whole document.
        /// </summary>
        [Fact]
        public void ListOfRecordsGivesOneMergedReport()
        {
            var records = new List<byte[]>();
            for (int i = 0; i < 11; i++)
                records.Add(Records.Analysed(acquired: Records.Acquired.AddSeconds(10 * i)));
            var settings = Records.AppSettings(PDFCore.LeadView._3x1);
            settings.ShortHeader = true;
            settings.ReportCustom = true;
            using (var ms = new MemoryStream())
            {
                PDFCore.ScpToPDF(records, ms, settings, Records.ConfigFolder());
                string file = Records.Save(ms.ToArray());
                Assert.Contains("No syntax or stream encoding errors", Records.Run("qpdf", "--check", file));
                string[] pages = Records.Run("pdftotext", "-layout", file, "-").Split('\f', StringSplitOptions.RemoveEmptyEntries);
                // rendered in chunks of ten records, merged
                Assert.Equal(12, pages.Length);
                Assert.Contains("Lovelace", pages[0]);
                for (int i = 0; i < 11; i++)
                    Assert.Contains((i + 1) + "/12", pages[i]);
                Assert.Single(pages, p => p.Contains("P/QRS/T:"));
            }
        }

        /// <summary>A single-lead exam as XML (002's format) gives its report.</summary>
        [Fact]
        public void XmlExamGivesItsReport()
        {
            short[] lead = SyntheticEcg.Leads(SyntheticEcg.Regular(0.8))[SyntheticEcg.II];
            byte[] samples = new byte[lead.Length * 2];
            Buffer.BlockCopy(lead, 0, samples, 0, samples.Length);
            var exam = new SingleLeadExam
            {
                PatientDemographics = new PatientDemographics { Key = 1, FirstName = "Ada", LastName = "Lovelace", PatientId = "P-42", Gender = GenderAttribute.Female },
                ExamData = new ExamData
                {
                    DataType = DataType.SingleLead, Priority = Priority.Normal, AcquisitionDateTime = Records.Acquired, CreationDateTime = Records.Acquired, LastModifyDateTime = Records.Acquired,
                    Device = new AcquiringDevice { Vendor = DeviceVendor.Cyrinor, Serial = "SN-001", Model = "HD" },
                },
                Ecg = new Ecg
                {
                    WaveformType = WaveformType.Rhythm, NumberOfLeads = 1,
                    SamplingFrequency = new Frequency { Value = SyntheticEcg.Rate, Units = FrequencyUnits.Hertz },
                    LeadData = new LeadData
                    {
                        LeadBytePerSampleChannel = 2, LeadBytePerChannel = samples.Length, LeadSamplePerSec = SyntheticEcg.Rate, LeadSamplesCount = lead.Length,
                        LeadAmplitudeUnitsPerBit = new Amplitude { Value = 2, Units = LeadAmplitudeUnits.MicroVolts },
                        LeadCount = 1, Lead = new List<Lead> { new Lead { Id = LeadId.II, WaveFormData = samples } },
                    },
                },
                Annotations = new Annotations
                {
                    Status = Status.Pending, Conclusion = "Sinus rhythm",
                    Measures = new EcgMeasures { HeartRate = new EcgMeasure<int, HeartRateUnits> { SourceType = SourceType.Device, Value = 75, Units = HeartRateUnits.Bpm } },
                },
                Measures = new Measures(),
            };
            string config = Records.ConfigFolder();
            // a settings file written by an earlier report in the configuration folder
            File.WriteAllText(Path.Combine(config, PDFCore.Settings.FILE_SETTINGS_XML),
                "<?xml version=\"1.0\"?><Settings><ShowNotes>false</ShowNotes></Settings>");
            using (var ms = new MemoryStream())
            {
                PDFCore.XMLToPDF(System.Text.Encoding.UTF8.GetBytes(exam.ToXml()), ms, Records.AppSettings(PDFCore.LeadView._1x1), config);
                var report = Records.CheckPdfA3a(Records.Save(ms.ToArray()));
                Assert.Contains("Lovelace", report.text);
                Assert.Matches(@"HR/AvgRR:\s+75", Regex.Replace(report.text, @"\s+", " "));
            }
        }

        /// <summary>
        /// The custom report from the default HTML template (written to the configuration folder on first use)
        /// adds an A4 page with the patient and the measurements; "custom report first" puts it in front.
        /// </summary>
        [Fact]
        public void CustomReportFromTheHtmlTemplate()
        {
            byte[] scp = Records.Analysed();
            string config = Records.ConfigFolder();
            var settings = Records.AppSettings(PDFCore.LeadView._3x4);
            settings.ReportCustom = true;
            settings.CustomReportFirstPage = true;

            var report = Report(scp, settings, config);

            Assert.True(File.Exists(Path.Combine(config, "CustomReport.html")));
            Assert.Equal(2, report.pages);
            string first = report.text.Split('\f')[0];
            Assert.Contains("Lovelace", first);
            using (var record = SCP2000.SCPDecode(scp, true))
                Assert.Contains("QRS: " + record.QRSDuration.Value, first);
        }
    }
}
