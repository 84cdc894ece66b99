/*
 * Round-trips SCP-ECG records through the SCP2000 wrapper and checks that what is put in comes
 * back unchanged. PatientRecord fills a fresh session with patient, device and interpretation tags
 * plus twelve synthetic rhythm leads, then encodes it. The tests decode those bytes, with or
 * without the checksum, and compare every tag and every sample. Further tests cover tags that were
 * never set, fields that sit outside the standard sections, age units from SCPUtilsCalcAge, and
 * derivation of the X, Y and Z vector leads.
 */
using System;
using System.Linq;

namespace Cyrinor.ECG.Tests
{
    public class ScpRecordTests
    {
        /// <summary>
        /// Wraps twelve sample arrays in a rhythm LeadSet whose interval is 2000 µs and whose LSB
        /// is 2500 nV, as the decode test reads back; at 5000 samples per lead that makes 10 s at
        /// 500 Hz. Each array must hold at least twelve leads, in the order of SyntheticEcg.Ids.
        /// </summary>
        static SCP2000.LeadSet RhythmOf(short[][] leads)
        {
            var set = new SCP2000.LeadSet(12, SyntheticEcg.Samples, 2000, 2500);
            for (int l = 0; l < 12; l++)
                set.Samples[l] = new SCP2000.SamplesLead(SyntheticEcg.Ids[l], leads[l]);
            return set;
        }

        /// <summary>
        /// Puts one tag of every value kind into a single session before encoding: text with
        /// non-ASCII letters, plain integers, integers with a unit or a second value (blood
        /// pressure), and date-times. The using block disposes the session only after SCPEncode has
        /// returned its bytes.
        /// </summary>
        static byte[] PatientRecord(short[][] leads)
        {
            using (var scp = new SCP2000(SCPDefs.INIT_SESSION.initSessionFull))
            {
                scp.SCPPutString(SCPDefs.TAGS.LASTNAME, "Müller-Šimić");
                scp.SCPPutString(SCPDefs.TAGS.FIRSTNAME, "Zoë");
                scp.SCPPutString(SCPDefs.TAGS.ID, "PAT-0042");
                scp.SCPPutInteger(SCPDefs.TAGS.SEX, (int)SCPDefs.SEX.SEX_FEMALE);
                scp.SCPPutDateTime(SCPDefs.TAGS.BIRTHDATE, new DateTime(1961, 2, 28));
                scp.SCPPutDateTime(SCPDefs.TAGS.EXAMHDATE, new DateTime(2024, 10, 5, 14, 3, 59));
                scp.SCPPutInteger(SCPDefs.TAGS.AGE, 63, (int)SCPDefs.AGE_TYPE.AGE_UNITS_YEARS);
                scp.SCPPutInteger(SCPDefs.TAGS.WEIGHT, 71, (int)SCPDefs.WEIGHT.WEIGHT_UNITS_KG);
                scp.SCPPutInteger(SCPDefs.TAGS.BP, 135, 85);
                scp.SCPPutInteger(SCPDefs.TAGS.ACQDEV_AC_MAINS, (int)SCPDefs.ACMAINS.SCP_ACMAINS_50HZ);
                scp.SCPPutInteger(SCPDefs.TAGS.LOWPASS_FILTER, 40, 1);
                scp.SCPPutString(SCPDefs.TAGS.ACQDEV_MODEL, "Virtual recorder");
                scp.SCPPutString(SCPDefs.TAGS.INT_STATEMENT, "Sinus rhythm\n*** Normal ECG ***");
                scp.SCPPutInteger(SCPDefs.TAGS.MAN_SPO2, 97);
                // Passing null leaves the record without average beats, so the decode test expects
                // an empty AVG lead set.
                scp.SCPPutECG(RhythmOf(leads), null);
                return scp.SCPEncode();
            }
        }

        [Fact]
        public void RecordWithPatientTagsAndLeadsDecodesToTheSameTagsAndSamples()
        {
            short[][] leads = SyntheticEcg.Leads(SyntheticEcg.Regular(0.8));
            byte[] blob = PatientRecord(leads);
            // 12 leads x 5000 samples do not fit the wrapper's first 64 KiB buffer: the library's
            // negative "required length" answer is what makes it encode again with the right size
            Assert.True(blob.Length > 65536);

            // True turns on the checksum test; the corruption test shows that a changed byte then
            // makes decoding fail.
            using (var scp = SCP2000.SCPDecode(blob, true))
            {
                Assert.Equal("Müller-Šimić", scp.SCPGetString(SCPDefs.TAGS.LASTNAME));
                Assert.Equal("Zoë", scp.SCPGetString(SCPDefs.TAGS.FIRSTNAME));
                Assert.Equal("PAT-0042", scp.SCPGetString(SCPDefs.TAGS.ID));
                scp.SCPGetInteger(SCPDefs.TAGS.SEX, out int sex);
                Assert.Equal((int)SCPDefs.SEX.SEX_FEMALE, sex);
                Assert.Equal(new DateTime(1961, 2, 28), scp.SCPGetDate(SCPDefs.TAGS.BIRTHDATE));
                Assert.Equal(new DateTime(2024, 10, 5, 14, 3, 59), scp.SCPGetDate(SCPDefs.TAGS.EXAMHDATE));
                Assert.Equal(new SCP2000.Age(SCPDefs.AGE_TYPE.AGE_UNITS_YEARS, 63), scp.SCPGetAge(SCPDefs.TAGS.AGE));
                scp.SCPGetInteger(SCPDefs.TAGS.WEIGHT, out int weight, out int weightUnit);
                Assert.Equal((71, (int)SCPDefs.WEIGHT.WEIGHT_UNITS_KG), (weight, weightUnit));
                scp.SCPGetInteger(SCPDefs.TAGS.BP, out int sys, out int dia);
                Assert.Equal((135, 85), (sys, dia));
                Assert.Equal("Virtual recorder", scp.SCPGetString(SCPDefs.TAGS.ACQDEV_MODEL));
                Assert.Equal("Sinus rhythm\n*** Normal ECG ***", scp.SCPGetString(SCPDefs.TAGS.INT_STATEMENT));
                scp.SCPGetInteger(SCPDefs.TAGS.MAN_SPO2, out int spo2);
                Assert.Equal(97, spo2);
                // The 50 Hz mains and the 40 Hz low-pass cutoff come back through the filter info,
                // not through their own tags; the baseline value is not checked.
                scp.SCPGetFilterInfo(out float baseline, out int ac, out int bandwidth, out bool artifact);
                Assert.Equal((50, 40, true), (ac, bandwidth, artifact));

                SCP2000.LeadSet rhythm = scp.SCPFetchRhythmLeadsSet();
                Assert.Equal((12, 5000, 2000, 2500), (rhythm.LeadsCount, rhythm.SamplesCount, rhythm.SamplesDuration_us, rhythm.SamplesLSB_nV));
                for (int l = 0; l < 12; l++)
                {
                    Assert.Equal(SyntheticEcg.Ids[l], rhythm.Samples[l].LeadID);
                    // Whole-array equality shows the samples are stored losslessly, with no
                    // rounding or compression loss.
                    Assert.Equal(leads[l], rhythm.Samples[l].LeadData);
                }
                Assert.Equal(0, scp.SCPFetchAVGLeadsSet().LeadsCount);
            }
        }

        [Fact]
        public void CorruptedByteFailsTheCrcCheck()
        {
            byte[] blob = PatientRecord(SyntheticEcg.Leads(SyntheticEcg.Regular(0.8)));
            // The rhythm samples take up most of a record larger than 64 KiB, so the middle byte
            // falls among them and not in the patient tags.
            blob[blob.Length / 2] ^= 0x10; // a rhythm sample

            // A decode that fails shows up as ObjectDisposedException, not as a null result.
            Assert.Throws<ObjectDisposedException>(() => SCP2000.SCPDecode(blob, true));
            // without the check the record still reads; a cut record never does
            using (var unchecked_ = SCP2000.SCPDecode(blob, false))
                Assert.Equal("PAT-0042", unchecked_.SCPGetString(SCPDefs.TAGS.ID));
            // Losing the last 100 bytes breaks the structure itself, so decoding fails even with
            // the checksum test turned off.
            Assert.Throws<ObjectDisposedException>(() => SCP2000.SCPDecode(blob.Take(blob.Length - 100).ToArray(), false));
        }

        [Fact]
        public void AbsentTagsAnswerAsTheCallersExpect()
        {
            using (var scp = new SCP2000(SCPDefs.INIT_SESSION.initSessionFull))
            {
                // Cyrinor SCPHelper.Load skips WEIGHT/HEIGHT/BP/SPO2 on -1, Update reads FILTER_LP's second
                // value as "already filtered"
                Assert.Equal(0, scp.SCPGetInteger(SCPDefs.TAGS.WEIGHT, out int weight, out int unit));
                Assert.Equal(-1, weight);
                scp.SCPGetInteger(SCPDefs.TAGS.LOWPASS_FILTER, out int lp, out int filtered);
                Assert.Equal(0, filtered);
                Assert.Null(scp.SCPGetDate(SCPDefs.TAGS.BIRTHDATE));
                Assert.Equal(string.Empty, scp.SCPGetString(SCPDefs.TAGS.LASTNAME));
                Assert.Equal(0, scp.SCPFetchRhythmLeadsSet().LeadsCount);
                // With no leads there is nothing to measure, so the Bazett QTc is marked invalid
                // instead of holding a value.
                Assert.False(scp.QTC_Bazett.Valid);

                // an empty text is stored (Cyrinor saves an empty manual conclusion this way)
                Assert.NotEqual(0, scp.SCPPutString(SCPDefs.TAGS.INT_STATEMENT, string.Empty));
            }
        }

        [Fact]
        public void ValuesOutsideTheStandardFieldsSurviveEncoding()
        {
            using (var scp = new SCP2000(SCPDefs.INIT_SESSION.initSessionFull))
            {
                var pi = new SCP2000.PrintoutInfo();
                // The layout name and the first rhythm lead are set, and the two remaining rhythm
                // leads are left null.
                pi.SetLayout("_3x4P1", SCPDefs.LEAD.II, null, null);
                pi.SetSpeed(50);
                pi.SetLPFilt(40, 1);
                pi.SetLeadOrder(false);
                scp.SetSCPPrintoutInfo(pi); // layout as a raw buffer, the rest as integers
                // An unknown age, -1 with unit 0, must survive the round trip as -1 and not be
                // dropped or clamped.
                scp.SCPPutInteger(SCPDefs.TAGS.AGE, -1, 0);
                scp.SCPPutDateTime(SCPDefs.TAGS.MAN_DATE, new DateTime(2025, 1, 2, 3, 4, 5));
                // The buffer holds 0 and 255 so that neither a zero byte nor the top byte value is
                // cut off or changed.
                scp.SCPPutBuffer(SCPDefs.TAGS.ORDERSTORE, new byte[] { 1, 0, 255 });

                using (var back = SCP2000.SCPDecode(scp.SCPEncode(), true))
                {
                    SCP2000.PrintoutInfo got = back.SCPPrintoutInfo;
                    Assert.Equal(("_3x4P1", (SCPDefs.LEAD?)SCPDefs.LEAD.II), (got.Layout, got.RhyLead1));
                    Assert.Equal((short?)50, got.Speed_mms);
                    Assert.Equal(((ushort?)40, (byte)1, (bool?)false), (got.LPFlt_Hz, got.LPFlt_Type, got.LeadOrder));
                    back.SCPGetInteger(SCPDefs.TAGS.AGE, out int age);
                    Assert.Equal(-1, age);
                    Assert.Equal(new DateTime(2025, 1, 2, 3, 4, 5), back.SCPGetDate(SCPDefs.TAGS.MAN_DATE));
                    Assert.Equal(new byte[] { 1, 0, 255 }, back.SCPGetBuffer(SCPDefs.TAGS.ORDERSTORE));
                }
            }
        }

        [Fact]
        public void AgeComesInTheLargestWholeUnit()
        {
            var today = new DateTime(2024, 3, 10);
            // Whole units are counted back from the day before: one day short of the 41st birthday
            // gives 40 years, one day short of a year gives 11 months, 19 days across a leap
            // February give 2 weeks, and 3 days stay as days.
            Assert.Equal(new SCP2000.Age(SCPDefs.AGE_TYPE.AGE_UNITS_YEARS, 42), SCP2000.SCPUtilsCalcAge(new DateTime(1982, 3, 10), today));
            Assert.Equal(new SCP2000.Age(SCPDefs.AGE_TYPE.AGE_UNITS_YEARS, 40), SCP2000.SCPUtilsCalcAge(new DateTime(1983, 3, 11), today));
            Assert.Equal(new SCP2000.Age(SCPDefs.AGE_TYPE.AGE_UNITS_MONTHS, 11), SCP2000.SCPUtilsCalcAge(new DateTime(2023, 3, 11), today));
            Assert.Equal(new SCP2000.Age(SCPDefs.AGE_TYPE.AGE_UNITS_WEEKS, 2), SCP2000.SCPUtilsCalcAge(new DateTime(2024, 2, 20), today));
            Assert.Equal(new SCP2000.Age(SCPDefs.AGE_TYPE.AGE_UNITS_DAYS, 3), SCP2000.SCPUtilsCalcAge(new DateTime(2024, 3, 7), today));
        }

        [Fact]
        public void VectorLeadsAreDerivedFromTheEightIndependentLeads()
        {
            short[][] leads = SyntheticEcg.Leads(SyntheticEcg.Regular(0.8));
            SCP2000.LeadSet xyz = SCP2000.SCPDeriveXYZ(RhythmOf(leads));

            // The derived set starts with X, Y and Z in that order.
            Assert.Equal(new[] { SCPDefs.LEAD.X, SCPDefs.LEAD.Y, SCPDefs.LEAD.Z }, xyz.Samples.Take(3).Select(s => s.LeadID));
            // the R peak of the first beat (0.3 s): its heart vector points left and down
            int r = 150;
            Assert.True(xyz.Samples[0].LeadData[r] > 100 && xyz.Samples[1].LeadData[r] > 100);

            // Only two leads are given, fewer than the eight independent leads the derivation
            // needs, so it must reject the set.
            var eight = new SCP2000.LeadSet(2, 10, 2000, 2500);
            eight.Samples[0] = new SCP2000.SamplesLead(SCPDefs.LEAD.I, new short[10]);
            eight.Samples[1] = new SCP2000.SamplesLead(SCPDefs.LEAD.II, new short[10]);
            Assert.Throws<ArgumentException>(() => SCP2000.SCPDeriveXYZ(eight));
        }
    }
}
