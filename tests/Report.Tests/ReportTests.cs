using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Cyrinor.database;
using Cyrinor.ECG;
using Cyrinor.ECGXmlLibrary;
using Cyrinor.ECG.Tests;
using Cyrinor.PDF;
using Cyrinor.pdf;
using static Cyrinor.Enumeration;

namespace Cyrinor.Report.Tests
{
    public class ReportTests
    {
        public ReportTests()
        {
            Records.Boot();
        }

        /// <summary>The report of an automatic recording, as Cyrinor PDFHelper.New makes it from the settings.</summary>
        static (string text, int pages) Report(Exam exam)
        {
            Assert.True(PDFHelper.New(exam, true));
            return Records.CheckPdfA3a(Records.Save(exam.PdfBlob));
        }

        /// <summary>
        /// Every kind of layout the views print (a grid, a grid with rhythm strips, the medians, continuous
        /// strips) gives a PDF/A-3a report holding the patient and the measurements the analysis
        /// stored (HR, intervals, QTc).
        /// </summary>
        [Theory]
        [InlineData(LEADS_VIEW.NEHB_SYNCRONIZED, false, 1)]
        [InlineData(LEADS_VIEW.THREE_RANDOM_SYNCRONIZED, false, 1)]
        [InlineData(LEADS_VIEW.NEHB_SYNCRONIZED, true, 2)]
        [InlineData(LEADS_VIEW.DOLAND, false, 1)]
        [InlineData(LEADS_VIEW.RHYTHM, false, 1)]
        [InlineData(LEADS_VIEW.NEHB_ASTRAL, false, 1)]
        public void ReportOfOneRecordInEachLayout(LEADS_VIEW view, bool medianPage, int pages)
        {
            Exam exam = Records.Analysed();
            SettingsCore.View = view;
            SettingsCore.AttachMedianPage = medianPage;

            var report = Report(exam);

            Assert.Equal(pages, report.pages);
            Assert.Contains("Lovelace", report.text);
            Assert.Contains("P-42", report.text);
            using (var record = SCP2000.SCPDecode(exam.ScpBlob, true))
            {
                Assert.Matches(@"HR/AvgRR:\s+" + record.HeartRate.Value + "/" + record.RRInterval.Value, Regex.Replace(report.text, @"\s+", " "));
                Assert.Contains(record.QRSDuration.Value.ToString(), report.text);
                Assert.Contains(record.QTC_Bazett.Value.ToString(), report.text);
            }
        }

        /// <summary>
        /// Median beats of 1.2 s (600 samples at 500 Hz, as analysers commonly store them) are longer than a
        /// median cell (250 mm / 9 columns, 1.11 s at 25 mm/s): the medians layout Cyrinor PDFHelper.New prints by
        /// default (MEDIAN_3_X_4_R) and the attached median page draw them in their cell on their own page.
        /// </summary>
        [Theory]
        [InlineData(LEADS_VIEW.DOLAND, false, 1)]
        [InlineData(LEADS_VIEW.NEHB_SYNCRONIZED, true, 2)]
        public void MediansLongerThanTheirCellStayOnTheirPage(LEADS_VIEW view, bool medianPage, int pages)
        {
            Exam exam = Records.Analysed();
            using (var record = SCP2000.SCPDecode(exam.ScpBlob, true))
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
                exam.ScpBlob = record.SCPEncode();
            }
            SettingsCore.View = view;
            SettingsCore.AttachMedianPage = medianPage;

            var report = Report(exam);

            Assert.Equal(pages, report.pages);
            Assert.Contains("Lovelace", report.text);
        }

        /// <summary>50 mm/s spreads the 10 s of a 12x1 page over two pages.</summary>
        [Fact]
        public void FiftyMillimetresPerSecondGivesTwoPages()
        {
            SettingsCore.View = LEADS_VIEW.STANDARD_SYNCRONIZED;
            SettingsCore.Rate = (int)RATE.R_50;
            Assert.Equal(2, Report(Records.Analysed()).pages);
        }

        /// <summary>
        /// The 10-s records of a saved span (Cyrinor PDFHelper.New(exam, List), as the realtime print and the review
        /// save make them) become one continuous report, its pages numbered across the whole document.
        /// </summary>
        [Fact]
        public void ListOfRecordsGivesOneMergedReport()
        {
            var records = new List<byte[]>();
            Exam exam = null;
            for (int i = 0; i < 11; i++)
                records.Add((exam = Records.Analysed(acquired: Records.Acquired.AddSeconds(10 * i))).ScpBlob);
            SettingsCore.View = LEADS_VIEW.RHYTHM;

            Assert.True(PDFHelper.New(exam, records));
            string file = Records.Save(exam.PdfBlob);
            Assert.Contains("No syntax or stream encoding errors", Records.Run("qpdf", "--check", file));
            string[] pages = Records.Run("pdftotext", "-layout", file, "-").Split('\f', StringSplitOptions.RemoveEmptyEntries);
            // rendered in chunks of ten records, merged
            Assert.Equal(11, pages.Length);
            Assert.Contains("Lovelace", pages[0]);
            for (int i = 0; i < 11; i++)
                Assert.Contains((i + 1) + "/11", pages[i]);
        }

        /// <summary>The chunk and merge files a report of several records is made through are gone once it is written.</summary>
        [Fact]
        public void AMergedReportLeavesNoTemporaryFiles()
        {
            Exam exam = Records.Analysed();
            string tmp = Directory.CreateTempSubdirectory().FullName, before = Environment.GetEnvironmentVariable("TMPDIR");
            Environment.SetEnvironmentVariable("TMPDIR", tmp);
            try
            {
                Assert.True(PDFHelper.New(exam, new List<byte[]> { exam.ScpBlob, exam.ScpBlob }));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TMPDIR", before);
            }
            Assert.Empty(Directory.GetFileSystemEntries(tmp));
        }

        /// <summary>A single-lead exam as XML (Cyrinor.ECGXmlLibrary's format) gives its report, with the gain of the settings file.</summary>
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
            string config = Directory.CreateTempSubdirectory().FullName;
            // a settings file written by an earlier report in the configuration folder
            File.WriteAllText(Path.Combine(config, PDFCore.Settings.FILE_SETTINGS_XML),
                "<?xml version=\"1.0\"?><Settings><ShowNotes>false</ShowNotes><Gain>gain20mm_mV</Gain></Settings>");
            using (var ms = new MemoryStream())
            {
                PDFCore.XMLToPDF(System.Text.Encoding.UTF8.GetBytes(exam.ToXml()), ms, new PDFCore.Settings { CultureInfo = new System.Globalization.CultureInfo("en-GB"), LayoutName = PDFCore.LeadView._1x1 }, config);
                var report = Records.CheckPdfA3a(Records.Save(ms.ToArray()));
                Assert.Contains("Lovelace", report.text);
                Assert.Matches(@"HR/AvgRR:\s+75", Regex.Replace(report.text, @"\s+", " "));
                Assert.Contains("20mm/mV", report.text);
            }
        }

        /// <summary>
        /// The custom report from the default HTML template (written to the configuration folder on first use)
        /// adds an A4 page with the patient and the measurements; "custom report first" puts it in front.
        /// </summary>
        [Fact]
        public void CustomReportFromTheHtmlTemplate()
        {
            Exam exam = Records.Analysed();
            // the report settings file in the app's configuration folder (App.config's PATH_CONF)
            string config = "conf";
            SettingsCore.CheckPath(ref config, PATH_TYPE_OUTPUT.PRINT);
            File.WriteAllText(Path.Combine(config, PDFCore.Settings.FILE_SETTINGS_XML),
                "<?xml version=\"1.0\"?><Settings><ReportCustom>true</ReportCustom><CustomReportFirstPage>true</CustomReportFirstPage></Settings>");

            var report = Report(exam);

            Assert.True(File.Exists(Path.Combine(config, "CustomReport.html")));
            Assert.Equal(2, report.pages);
            string first = report.text.Split('\f')[0];
            Assert.Contains("Lovelace", first);
            using (var record = SCP2000.SCPDecode(exam.ScpBlob, true))
                Assert.Contains("QRS: " + record.QRSDuration.Value, first);
        }

        /// <summary>Without overwrite, a report file already there under the name its tokens give is kept.</summary>
        [Fact]
        public void AnExistingReportFileIsNotOverwritten()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(dir, "P-42.pdf"), "kept");
            var settings = new PDFCore.Settings { CultureInfo = new System.Globalization.CultureInfo("en-GB"), PDFFileName = Path.Combine(dir, "{PATIENTID}.pdf") };
            Assert.ThrowsAny<IOException>(() => PDFCore.ScpToPDFFile(Records.Analysed().ScpBlob, out _, settings, false));
            Assert.Equal("kept", File.ReadAllText(Path.Combine(dir, "P-42.pdf")));
        }

        /// <summary>An image of the HTML template is laid out at the top or the bottom of its row, as its align asks.</summary>
        [Fact]
        public void AnImageOfTheHtmlTemplateTakesItsVerticalAlignment()
        {
            string config = "conf";
            SettingsCore.CheckPath(ref config, PATH_TYPE_OUTPUT.PRINT);
            File.WriteAllText(Path.Combine(config, PDFCore.Settings.FILE_SETTINGS_XML),
                "<?xml version=\"1.0\"?><Settings><ReportCustom>true</ReportCustom><CustomReportFirstPage>true</CustomReportFirstPage></Settings>");
            int ImageTop(string align)
            {
                File.WriteAllText(Path.Combine(config, "CustomReport.html"), "<html><body><table><tr><td><img width=\"5\" height=\"5\" align=\"" + align +
                    "\" src=\"data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAEElEQVR4nGP4z8AARAwQCgAf7gP9i18U1AAAAABJRU5ErkJggg==\"></td>" +
                    "<td>a<br>b<br>c<br>d<br>e<br>f</td></tr></table></body></html>");
                Exam exam = Records.Analysed();
                Assert.True(PDFHelper.New(exam, true));
                string file = Records.Save(exam.PdfBlob);
                return int.Parse(Regex.Match(Records.Run("pdftohtml", "-xml", "-stdout", "-f", "1", "-l", "1", file, file + ".html"), "<image top=\"(\\d+)\"").Groups[1].Value);
            }

            Assert.True(ImageTop("bottom") > ImageTop("top"));
        }

        /// <summary>An HTML template long enough for two pages gives two A4 pages.</summary>
        [Fact]
        public void EveryPageOfALongHtmlTemplateIsA4()
        {
            string config = "conf";
            SettingsCore.CheckPath(ref config, PATH_TYPE_OUTPUT.PRINT);
            File.WriteAllText(Path.Combine(config, PDFCore.Settings.FILE_SETTINGS_XML),
                "<?xml version=\"1.0\"?><Settings><ReportCustom>true</ReportCustom><CustomReportFirstPage>true</CustomReportFirstPage></Settings>");
            File.WriteAllText(Path.Combine(config, "CustomReport.html"),
                "<html><body><table>" + string.Concat(System.Linq.Enumerable.Repeat("<tr><td>row</td></tr>", 80)) + "</table></body></html>");
            Exam exam = Records.Analysed();
            Assert.True(PDFHelper.New(exam, true));

            string info = Records.Run("pdfinfo", "-f", "1", "-l", "2", Records.Save(exam.PdfBlob));
            Assert.Matches(@"Page\s+2 size:\s+595\.\d+ x 841\.\d+", info);
        }
    }
}
