using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cyrinor;
using Cyrinor.database;
using Cyrinor.scp;

namespace App.Tests
{
    /// <summary>
    /// The exam record: a 10-s buffer of filtered samples made into an SCP record by SCPHelper.New
    /// (through the native SCP library and the analysis) and read back by Load and GetCampiones.
    /// </summary>
    public class ScpHelperTests
    {
        private static readonly byte[] NotARecord = { 1, 2, 3, 4, 5, 6, 7, 8 };

        /// <summary>
        /// The record takes the cart's identity and the sample rate from the settings, so a new
        /// device is booted and its settings loaded as at the start.
        /// </summary>
        public ScpHelperTests()
        {
            AndroidHost.Host.Boot(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "app-scp-" + Guid.NewGuid().ToString("N")), AppContext.BaseDirectory);
            SettingsCore.LoadAsync(Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context), new Android.Content.Res.AssetManager()).Wait();
        }

        /// <summary>
        /// 10 s at 500 Hz of a 75-bpm beat on the 8 recorded channels, with one pacemaker mark.
        /// </summary>
        private static List<Campione> TenSeconds(int pacemakerAt)
        {
            Enumeration.LeadFacility.Create(12, null, new[] { SCPDefs.LEAD.II, SCPDefs.LEAD.V1, SCPDefs.LEAD.V5 }, SCPDefs.LEAD.II, false);
            var samples = new List<Campione>();
            for (int i = 0; i < 5000; i++)
            {
                double phase = (i * 0.002 % 0.8) / 0.8;
                double qrs = Math.Abs(phase - 0.3) < 0.02 ? 400 * (1 - Math.Abs(phase - 0.3) / 0.02) : 0;
                short[] values = new short[8];
                for (int c = 0; c < 8; c++)
                    values[c] = (short)(qrs * (c + 1) / 4 + 20 * Math.Sin(2 * Math.PI * phase));
                samples.Add(new Campione(null, values, (short[])values.Clone(), 0, 0, 10, 25, i == pacemakerAt, new BitArray(8), i + 1, 6.3));
            }
            return samples;
        }

        [Fact]
        public void A_new_record_reads_back_with_the_same_patient_samples_and_pacemaker_mark()
        {
            Exam exam = new Exam();
            exam.PatientId = "ID42";
            exam.Firstname = "Ada";
            exam.Lastname = "Lovelace";
            exam.BirthDate = new DateTime(1980, 1, 2);
            exam.TimeOfAcquisition = new DateTime(2024, 1, 2, 3, 4, 5);
            List<Campione> samples = TenSeconds(100);
            SettingsCore.HDplusSN = "DEMO";
            SettingsCore.ReadHDplusOptions(Cyrinor.HDplus.Manager.Factory.CreateHDplusVirtual((byte)8));

            Assert.True(SCPHelper.New(exam, samples, true));

            Exam back = new Exam { ScpBlob = exam.ScpBlob };
            Assert.True(SCPHelper.Load(back, false));
            Assert.Equal("ID42", back.PatientId);
            Assert.Equal("Lovelace", back.Lastname);
            Assert.Equal(new DateTime(1980, 1, 2), back.BirthDate);
            Assert.Equal(12, back.LeadsCount);
            Assert.Equal("DEMO", back.AcquisitionSerialNumber);

            List<Campione> read = SCPHelper.GetCampiones(back);
            Assert.Equal(5000, read.Count);
            Assert.Equal(samples[1234].ValueFilterACHP[1], read[1234].ValueFilterACHP[1]);
            Assert.Equal(new[] { 100 }, Enumerable.Range(0, read.Count).Where(i => read[i].Pacemaker).ToArray());
        }

        [Fact]
        public void A_corrupt_record_gives_null_or_false()
        {
            List<Campione> samples = TenSeconds(-1);

            Assert.Null(SCPHelper.GetCampiones(new Exam { ScpBlob = NotARecord }));
            Assert.False(SCPHelper.Load(new Exam { ScpBlob = NotARecord }, false));
            Assert.False(SCPHelper.Update(new Exam { ScpBlob = NotARecord }, samples, true));
        }
    }
}
