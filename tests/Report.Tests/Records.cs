using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Cyrinor.ECG;
using Cyrinor.ECG.Tests;
using Cyrinor.PDF;

namespace Cyrinor.Report.Tests
{
    /// <summary>
    /// Analysed SCP records made by the native SCP library from the synthetic ECG, the report settings as
    /// 025 PDFHelper.New fills them, and the poppler/qpdf checks of a written PDF.
    /// </summary>
    static class Records
    {
        public static readonly DateTime Acquired = new DateTime(2024, 3, 5, 10, 20, 30);

        public static byte[] Analysed(DateTime? acquired = null)
        {
            short[][] leads = SyntheticEcg.Leads(SyntheticEcg.Regular(0.8));
            var criteria = new RestingAnalysis.AnalysisInput();
            criteria.shortInterpretation = true;
            criteria.SetGender(SCPDefs.SEX.SEX_FEMALE);
            criteria.SetRace(SCPDefs.RACE.RACE_CAUCASIAN);
            using (var scp = new SCP2000(SCPDefs.INIT_SESSION.initSessionFull))
            {
                RestingAnalysis.RASCPAnalysis(scp, SyntheticEcg.AnalysisInput(leads), RestingAnalysis.RALanguage.EN, criteria);
                scp.SCPPutString(SCPDefs.TAGS.ID, "P-42");
                scp.SCPPutString(SCPDefs.TAGS.FIRSTNAME, "Ada");
                scp.SCPPutString(SCPDefs.TAGS.LASTNAME, "Lovelace");
                scp.SCPPutInteger(SCPDefs.TAGS.GENDER, (int)SCPDefs.SEX.SEX_FEMALE);
                scp.SCPPutDateTime(SCPDefs.TAGS.EXAMHDATE, acquired ?? Acquired);
                return scp.SCPEncode();
            }
        }

        /// <summary>The settings 025 PDFHelper.New(exam, Auto10sec) passes, with the app's default values.</summary>
        public static PDFCore.Settings AppSettings(PDFCore.LeadView layout)
        {
            var s = new PDFCore.Settings();
            s.CultureInfo = new CultureInfo("en-GB");
            s.LayoutName = layout;
            s.Speed = PDFCore.PrintSpeed.Speed_25mms;
            s.Grid = PDFCore.GridSettings.grid1mm;
            s.Gain = PDFCore.PrintGain.gain10mm_mV;
            s.RhythmLead = new SCPDefs.LEAD?[] { SCPDefs.LEAD.II, SCPDefs.LEAD.V1, SCPDefs.LEAD.V5 };
            s.ShowInterp = true;
            s.ShowAccessionNumber = true;
            s.ShowQTcB = true;
            s.ShowQTcF = true;
            s.ShowRace = false;
            s.StandardLeadOrder = true;
            s.AttachMedianPage = false;
            s.ShowReportStatus = true;
            s.Font = PDFCore.FontTTF.ARIAL;
            s.BoldFont = PDFCore.FontTTF.ARIAL_BOLD;
            s.LPFilterFreq = PDFCore.LPPrint.LPOff;
            s.CopiesNumber = 0;
            s.ShowSecondsInTimestamp = false;
            s.RemoveEmptyFields = false;
            return s;
        }

        public static string ConfigFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "report-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        public static string Save(byte[] pdf)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllBytes(file, pdf);
            return file;
        }

        public static string Run(string tool, params string[] args)
        {
            var psi = new ProcessStartInfo(tool) { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (string a in args) psi.ArgumentList.Add(a);
            using (var p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.True(p.ExitCode == 0 || (tool == "qpdf" && p.ExitCode == 3), tool + ": " + output);
                return output;
            }
        }

        /// <summary>Checks the file is a well-formed PDF declared PDF/A-3a and returns its text and page count.</summary>
        public static (string text, int pages) CheckPdfA3a(string file)
        {
            Assert.Contains("No syntax or stream encoding errors", Run("qpdf", "--check", file));
            string meta = Run("pdfinfo", "-meta", file);
            Assert.Matches("pdfaid:part(>|=\")3", meta);
            Assert.Matches("pdfaid:conformance(>|=\")A", meta);
            string info = Run("pdfinfo", file);
            // level A: a tagged document with a structure tree
            Assert.Matches(@"Tagged:\s+yes", info);
            int pages = int.Parse(System.Text.RegularExpressions.Regex.Match(info, @"Pages:\s+(\d+)").Groups[1].Value);
            string text = Run("pdftotext", "-layout", file, "-");
            // poppler reports no fault (such as an invalid ToUnicode map) while reading the text
            Assert.DoesNotContain("Syntax", text);
            return (text, pages);
        }
    }
}
