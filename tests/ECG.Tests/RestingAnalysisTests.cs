/*
 * Tests resting-ECG analysis on synthetic leads from SyntheticEcg. The main test runs
 * RASCPAnalysis into an SCP2000 record, encodes it, decodes the bytes, and checks the stored
 * rhythm leads, the global measurements, the median beats, the per-lead measurements and the
 * interpretation. Other tests cover an omitted analysis with three extra leads, arrhythmia
 * detection of a pause, and detection of swapped arm electrodes. Criteria supplies the same
 * patient settings to every call.
 */
using System;
using System.Linq;

namespace Cyrinor.ECG.Tests
{
    public class RestingAnalysisTests
    {
        /// <summary>
        /// Male Caucasian patient with short interpretation. When omit is true, the leads are
        /// stored but not analysed.
        /// </summary>
        static RestingAnalysis.AnalysisInput Criteria(bool omit = false)
        {
            var ai = new RestingAnalysis.AnalysisInput();
            ai.omitAnalysis = omit;
            ai.shortInterpretation = true;
            ai.SetGender(SCPDefs.SEX.SEX_MALE);
            ai.SetRace(SCPDefs.RACE.RACE_CAUCASIAN);
            return ai;
        }

        [Fact]
        public void AnalysisStoresTheLeadsAndMeasuresTheSignal()
        {
            // With beats 0.8 s apart, the checks below expect RR near 800 ms and 60 / 0.8 = 75
            // bpm.
            short[][] leads = SyntheticEcg.Leads(SyntheticEcg.Regular(0.8));
            byte[] blob;
            using (var scp = new SCP2000(SCPDefs.INIT_SESSION.initSessionFull))
            {
                RestingAnalysis.RASCPAnalysis(scp, SyntheticEcg.AnalysisInput(leads), RestingAnalysis.RALanguage.EN, Criteria());
                // Encoded inside the using block, so the record is complete before it is disposed.
                blob = scp.SCPEncode();
            }
            // as Cyrinor saves and loads the exam: everything read back from the encoded record
            using (var scp = SCP2000.SCPDecode(blob, true))
            {
                SCP2000.LeadSet rhythm = scp.SCPFetchRhythmLeadsSet();
                // 5000 samples of 2000 µs each make 10 s at 500 Hz, and each count is 2500 nV (2.5
                // µV).
                Assert.Equal((12, 5000, 2000, 2500), (rhythm.LeadsCount, rhythm.SamplesCount, rhythm.SamplesDuration_us, rhythm.SamplesLSB_nV));
                Assert.Equal(SyntheticEcg.Ids, rhythm.Samples.Take(12).Select(s => s.LeadID));
                Assert.Equal(leads[SyntheticEcg.V1], rhythm.Samples[SyntheticEcg.V1].LeadData);
                for (int l = SyntheticEcg.III; l <= SyntheticEcg.AVF; l++) // derived from I and II
                    Assert.True(leads[l].Zip(rhythm.Samples[l].LeadData, (a, b) => Math.Abs(a - b)).Max() <= 1);

                Assert.InRange(scp.HeartRate.Value, 74, 76);
                Assert.InRange(scp.RRInterval.Value, 790, 810);
                Assert.InRange(scp.PRInterval.Value, 140, 220);
                Assert.InRange(scp.QRSDuration.Value, 50, 110);
                Assert.InRange(scp.QTInterval.Value, 300, 440);
                // Bazett divides QT by the square root of RR in seconds. RR 0.8 s gives QTc ≈
                // 1.118 × QT, inside [QT, 1.2 × QT].
                Assert.InRange(scp.QTC_Bazett.Value, scp.QTInterval.Value, scp.QTInterval.Value * 1.2);
                Assert.InRange(scp.Axis[1].Value, 30, 70); // the synthetic R vector points at about 48 degrees
                Assert.True(scp.SokolowLyonIndex.Valid);

                SCP2000.LeadSet median = scp.SCPFetchAVGLeadsSet();
                Assert.Equal(12, median.LeadsCount);
                SCP2000.FiductialPoints fp = scp.GetFiducialPoints();
                Assert.True(fp.Qonset.Valid && fp.Qonset.Value < fp.RPeak && fp.RPeak < fp.Qoffset.Value);
                // Treats RPeak as milliseconds: for example, 300 * 1000 / 2000 gives sample 150 of
                // the median beat.
                int rPeak = fp.RPeak * 1000 / median.SamplesDuration_us;
                // The median lead II must peak within 40 counts of its value at that sample.
                Assert.Equal(median.Samples[SyntheticEcg.II].LeadData.Max(), median.Samples[SyntheticEcg.II].LeadData[rPeak], 40.0);

                scp.SCPGetLeadMeas(SCPDefs.LEADMEAS.LeadId, SyntheticEcg.V6, out short v6);
                scp.SCPGetLeadMeas(SCPDefs.LEADMEAS.Ramplitude, SyntheticEcg.V6, out short rV6);
                Assert.Equal((short)SCPDefs.LEAD.V6, v6);
                Assert.InRange(rV6, 700, 900); // 0.8 mV in uV
                // A lead index past the last stored lead makes the call return 0.
                Assert.Equal(0, scp.SCPGetLeadMeas(SCPDefs.LEADMEAS.Ramplitude, 12, out short none));

                string statements = scp.SCPGetString(SCPDefs.TAGS.INT_STATEMENT);
                Assert.StartsWith("Sinus rhythm", statements);
                scp.SCPGetInteger(SCPDefs.TAGS.DIAGNOSTIC_SUMMARY, out int overall);
                Assert.Equal((int)SCPDefs.DIAGNOSTIC_SUMMARY.NORMAL, overall);
            }
        }

        [Fact]
        public void OmittedAnalysisStillStoresTheLeadsAndExtraLeadsFollowTheTwelve()
        {
            short[][] leads = SyntheticEcg.Leads(SyntheticEcg.Regular(0.8));
            var input = SyntheticEcg.AnalysisInput(leads, 15);
            for (int k = 12; k < 15; k++)
                input.Leads[k].Samples = leads[SyntheticEcg.V1 + k - 12];
            input.SetExtraLeadID(SCPDefs.LEAD.V7, SCPDefs.LEAD.V8, SCPDefs.LEAD.V9);
            using (var scp = new SCP2000(SCPDefs.INIT_SESSION.initSessionFull))
            {
                RestingAnalysis.RASCPAnalysis(scp, input, RestingAnalysis.RALanguage.IT, Criteria(omit: true));
                SCP2000.LeadSet rhythm = scp.SCPFetchRhythmLeadsSet();
                Assert.Equal(15, rhythm.LeadsCount);
                Assert.Equal(new[] { SCPDefs.LEAD.V7, SCPDefs.LEAD.V8, SCPDefs.LEAD.V9 }, rhythm.Samples.Skip(12).Take(3).Select(s => s.LeadID));
                // With analysis omitted, the rhythm leads are still stored, but no median set,
                // measurements or statements are produced.
                Assert.Equal(0, scp.SCPFetchAVGLeadsSet().LeadsCount);
                Assert.False(scp.HeartRate.Valid || scp.Axis[1].Valid);
                Assert.Equal(string.Empty, scp.SCPGetString(SCPDefs.TAGS.INT_STATEMENT));
            }
        }

        [Fact]
        public void ArrhythmiaCheckReportsAPauseButNotARegularRhythm()
        {
            using (var scp = new SCP2000(SCPDefs.INIT_SESSION.initSessionFull))
            {
                var regular = SyntheticEcg.AnalysisInput(SyntheticEcg.Leads(SyntheticEcg.Regular(0.8)));
                // The same record is reused for both calls, so the statement read below comes from
                // the pause run.
                Assert.False(RestingAnalysis.RASCPArrhythmiaDetection(scp, regular, RestingAnalysis.RALanguage.EN, Criteria()));

                // No beat remains between 4 and 7 s, so one RR interval spans at least 3 s.
                double[] beats = SyntheticEcg.Regular(0.8).Where(t => t < 4 || t > 7).ToArray();
                var pause = SyntheticEcg.AnalysisInput(SyntheticEcg.Leads(beats));
                Assert.True(RestingAnalysis.RASCPArrhythmiaDetection(scp, pause, RestingAnalysis.RALanguage.EN, Criteria()));
                // Cyrinor shows the first statement without "***"
                Assert.StartsWith("Pause", scp.SCPGetString(SCPDefs.TAGS.INT_STATEMENT).Split('\n').First(l => !l.Contains("***")));
            }
        }

        [Fact]
        public void LeadReversalIsFoundWhenTheArmElectrodesAreSwapped()
        {
            short[][] leads = SyntheticEcg.Leads(SyntheticEcg.Regular(0.8));
            Assert.False(RestingAnalysis.RASCPLeadReversalDetection(SyntheticEcg.AnalysisInput(leads)));

            // right and left arm swapped: I inverted, II and III exchanged
            var swapped = SyntheticEcg.AnalysisInput(leads);
            swapped.Leads[0].Samples = leads[SyntheticEcg.I].Select(v => (short)-v).ToArray();
            swapped.Leads[1].Samples = leads[SyntheticEcg.III];
            Assert.True(RestingAnalysis.RASCPLeadReversalDetection(swapped));
        }
    }
}
