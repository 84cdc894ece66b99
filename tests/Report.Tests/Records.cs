using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Cyrinor.database;
using Cyrinor.ECG.Tests;
using Cyrinor.scp;

namespace Cyrinor.Report.Tests
{
    /// <summary>
    /// Exams recorded as the app records them (the synthetic ECG saved with its analysis by Cyrinor
    /// SCPHelper.New on a device booted with the app's settings), and the poppler/qpdf checks of a written PDF.
    /// </summary>
    static class Records
    {
        public static readonly DateTime Acquired = new DateTime(2024, 3, 5, 10, 20, 30);

        public static void Boot()
        {
            AndroidHost.Host.Boot(Path.Combine(Path.GetTempPath(), "report-tests-" + Guid.NewGuid().ToString("N")), AppContext.BaseDirectory);
            SettingsCore.LoadAsync(Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context), new Android.Content.Res.AssetManager()).Wait();
            SettingsCore.ReadHDplusOptions(Cyrinor.HDplus.Manager.Factory.CreateHDplusVirtual((byte)8));
            Enumeration.LeadFacility.Create(12, null, new[] { SCPDefs.LEAD.II, SCPDefs.LEAD.V1, SCPDefs.LEAD.V5 }, SCPDefs.LEAD.II, false);
        }

        /// <summary>10 s on the recorder's 8 channels (I, II, V1..V6), saved with the automatic interpretation.</summary>
        public static Exam Analysed(DateTime? acquired = null)
        {
            short[][] leads = SyntheticEcg.Leads(SyntheticEcg.Regular(0.8));
            var samples = new List<Campione>();
            for (int n = 0; n < SyntheticEcg.Samples; n++)
            {
                short[] values = Array.ConvertAll(new[] { 0, 1, 6, 7, 8, 9, 10, 11 }, l => leads[l][n]);
                samples.Add(new Campione(null, values, values, 0, 0, 10, 25, false, new BitArray(8), n + 1, 6.3));
            }
            var exam = new Exam { PatientId = "P-42", Firstname = "Ada", Lastname = "Lovelace", Gender = Enumeration.PATIENT_GENDER.SEX_FEMALE, TimeOfAcquisition = acquired ?? Acquired };
            Assert.True(SCPHelper.New(exam, samples, true));
            return exam;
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
