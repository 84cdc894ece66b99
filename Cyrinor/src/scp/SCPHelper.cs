/*
 * Moves ECG exams between the SCP-encoded blob held by an Exam and the in-memory sample lists
 * (Campione) used for display and analysis. Load, LoadSummary, Check, GetCampiones and GetAverages
 * decode the blob and copy tags, printout settings and lead samples into the Exam, and several of
 * them also write into the shared SettingsCore and LeadFacility state, so their results both
 * depend on and change global settings. New and Update go the other way: they write Exam fields
 * into a record, run DoInterpretation, may low-pass filter the stored leads, and re-encode the
 * blob. IsArrhytmiaDetection and IsLeadReverse turn a sample list into per-lead arrays and pass
 * them to the resting analysis, always under one shared lock.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.IO;
using NLog;
using Cyrinor.scp;
using Cyrinor.database;
using Cyrinor.ECG;
using static Cyrinor.ECG.RestingAnalysis;
using Cyrinor.ECG.SCPDefs;

namespace Cyrinor.scp
{
    /// <summary>
    /// All members are static and the class keeps no per-instance state, only a logger, a lock and
    /// a constant. Callers share data through SettingsCore, LeadFacility and the Exam objects they
    /// pass in, so the order in which these methods are called matters.
    /// </summary>
    public class SCPHelper
    {
        #region member

        #region locals

        /// <summary>
        /// The single logger, named "default", that every method here uses for trace, debug,
        /// warning and error output.
        /// </summary>
        static Logger myLogger = LogManager.GetLogger("default");

        /// <summary>
        /// Taken around each call into the resting analysis (RASCPArrhythmiaDetection,
        /// RASCPLeadReversalDetection and RASCPAnalysis), so at most one of those runs at a time
        /// across all threads that use this class.
        /// </summary>
        private static readonly object _LOCK_FOR_ANALISYS = new object();

#endregion locals

        #region consts

        /// <summary>
        /// 5000 samples, which is ten seconds at 500 samples per second. DoInterpretation compares
        /// the buffer length with this value and halves its bad-packet limits on an exact match.
        /// </summary>
        public const UInt16 SAMPLES_IN_10S_AT_500hz = 10 * 500;

        #endregion consts

        /// <summary>
        /// The record of an SCP blob, or null when the blob is missing or does not decode.
        /// </summary>
        private static SCP2000 Decode(byte[] scpBlob)
        {
            // Only ObjectDisposedException becomes a null result. Any other exception from
            // SCPDecode reaches the caller. Every caller here checks for null and gives up,
            // returning null, false or an empty result, or leaving things unchanged.
            try
            {
                // Every decode in this class goes through this call, with true as the second
                // argument.
                return SCP2000.SCPDecode(scpBlob, true);
            }
            catch (ObjectDisposedException e)
            {
                myLogger.Error(e.Message);
                return null;
            }
        }

#endregion member

        

        /// <summary>
        /// Transposes queued rows into an 8 x N array: one array row per channel and one column per
        /// queued row, in queue order. Only elements 1 to 8 of each row are copied, so each row
        /// needs at least nine entries and element 0 is dropped. An empty queue gives an 8 x 0
        /// array.
        /// </summary>
        public static int[,] ConvertToVertical(Queue<int[]> bufSampleRow)
        {
            int[,] sample = new int[8, bufSampleRow.Count];

            int idx2 = 0;
            foreach (int[] row in bufSampleRow)
            {
                sample[0, idx2] = row[1];
                sample[1, idx2] = row[2];
                sample[2, idx2] = row[3];
                sample[3, idx2] = row[4];
                sample[4, idx2] = row[5];
                sample[5, idx2] = row[6];
                sample[6, idx2] = row[7];
                sample[7, idx2] = row[8];
                idx2++;
            }
            return sample;
        }

        public static void FilterLpLeadSet(SCP2000.LeadSet samplesLead, Enumeration.LPFreq LpFreq, bool smoothingFilter)
        {
            // Samples per second, worked out from the sample duration in microseconds. For 2000 µs
            // the result is 1000 / 2000 * 1000 = 500. It is truncated to int. GetAverages,
            // GetCampiones and Load use the same formula.
            int Resolution = (int)((1000.0 / samplesLead.SamplesDuration_us) * 1000.0);

            // A single filter serves all leads, and its state carries over from one sample to the
            // next, so samples must be fed in time order, as the loop below does.
            LPFilter filter = new LPFilter((short)samplesLead.LeadsCount, (LPFilter.LPFreq)LpFreq, Resolution, smoothingFilter);

            // Filters the lead set in place. For each time index it gathers one value from every
            // lead, runs the filter once, and writes the outputs back over the inputs. The
            // unfiltered samples are not kept anywhere.
            for (int i = 0; i < samplesLead.SamplesCount; i++)
            {
                short[] bufIn = new short[samplesLead.LeadsCount];

                for (int j = 0; j < samplesLead.LeadsCount; j++)
                {
                    bufIn[j] = samplesLead.Samples[j].LeadData[i];
                }

                short[] bufOut = new short[(short)samplesLead.LeadsCount];
                short idx_ = 0;
                filter.Filter(bufIn, (short)0, bufOut, out idx_);

                for (int j = 0; j < samplesLead.LeadsCount; j++)
                {
                    samplesLead.Samples[j].LeadData[i] = bufOut[j];
                }
            }

            filter.Dispose();
        }
        /// <summary>
        /// always return a List without pacemakerList value.
        /// </summary>
        public static List<object> ConvertToHorizontal(int leadsCount, SCP2000.SamplesLead[] samplesLead, Enumeration.LPFreq LpFreq, bool smoothingFilter, int iCount, int Resolution, int[] paceMaker)
        {
            // The display geometry is read once. Its pixels-per-mm and samples-per-mm values set
            // the position given to each sample.
            DIMENSIONANDTIME dimensionAndTime = SettingsCore.DimAndTimeDisplay;
            List<object> campioni = new List<object>();
            double posMm = 0;
            double posPixel = 0;

            // One filter is used for the whole pass, and the using block disposes it even if an
            // exception escapes. Each Campione keeps both the unfiltered and the filtered values.
            using (LPFilter filter = new LPFilter((short)leadsCount, (LPFilter.LPFreq)LpFreq, Resolution, smoothingFilter))
            {
                for (int i = 0; i < iCount; i++)
                {
                    // decodifica pacemakers
                    bool pacemaker;
                    // A sample is marked as paced when its time in whole milliseconds equals an
                    // entry of paceMaker. That time is (1000 / Resolution) * i, truncated. At
                    // Resolution 500, sample 4 is at 8 ms; at 1000 it is at 4 ms. A spike time
                    // that falls between sample times never matches, and an empty array marks no
                    // sample.
                    pacemaker = (System.Linq.Enumerable.Contains(paceMaker, (Int32)((1000.0 / Resolution) * i)));

                    short[] filterered = new short[leadsCount];
                    short[] unFiltered = new short[leadsCount];
                    for (int j = 0; j < leadsCount; j++)
                    {
                        // Lead values are placed by their LeadFacility position, not by their
                        // order in samplesLead, so each array follows the current lead layout.
                        // samplesLead needs leadsCount entries whose IDs map into positions 0 to
                        // leadsCount - 1.
                        unFiltered[Enumeration.LeadFacility.Instance.FindPosition(samplesLead[j].LeadID)] = samplesLead[j].LeadData[i];
                    }

                    Int16 idx_ = 0;
                    filter.Filter(unFiltered, (short)0, filterered, out idx_);

                    // Each sample gets no raw int data, all lead-fail bits cleared, the current
                    // SettingsCore gain and speed, and a 1-based sequence number (i + 1).
                    Campione campione = new Campione((int[])null, unFiltered, filterered, posMm, posPixel, SettingsCore.Gain, SettingsCore.Rate, pacemaker, new BitArray(leadsCount, false), i + 1, dimensionAndTime.pixelX1mm, true);

                    campioni.Add(campione);

                    // The position advances by 1 / campioniX1mm mm per sample, and the pixel
                    // position is recomputed from it. With 5 samples per mm and 4 pixels per mm,
                    // the third sample sits at 0.4 mm and 1.6 px. The first sample is at 0.
                    posMm = posMm + ((1.0 / dimensionAndTime.campioniX1mm));
                    posPixel = posMm * dimensionAndTime.pixelX1mm;
                }
            }

            return campioni;
        }

        // insert Pacemak, LeadFail, LeadReverse
        public static List<object> ConvertToVertical(List<Campione> bufSampleFiltered)
        {

            // Splits a sample list into per-lead arrays of filtered values. The output order is
            // fixed and is read by index elsewhere: I, II, V1 to V6, then three extra leads only
            // when LeadFacility reports more than 12 leads, and last the pacemaker spike list.
            // DoInterpretation, IsArrhytmiaDetection and IsLeadReverse rely on this order.
            int ct = bufSampleFiltered.Count;

            // Holds one spike time for each sample whose Pacemaker flag is set, in sample order.
            List<ushort> PacemarkList = new List<ushort>();         // will be pasted in SCPPutECG
            short[] leadI = new short[ct];
            short[] leadII = new short[ct];
            short[] leadV1 = new short[ct];
            short[] leadV2 = new short[ct];
            short[] leadV3 = new short[ct];
            short[] leadV4 = new short[ct];
            short[] leadV5 = new short[ct];
            short[] leadV6 = new short[ct];
            // The three extra arrays are allocated on every call but are filled and returned only
            // when the layout has more than 12 leads.
            short[] leadExtra1 = new short[ct];     // VS type of Exam
            short[] leadExtra2 = new short[ct];     // VS type of Exam
            short[] leadExtra3 = new short[ct];     // VS type of Exam


            List<object> grandeInputDaPassare = new List<object>();   // conterrà valori Filtrati !!!

            int t = 0;
            foreach (Campione latest in bufSampleFiltered)
            {
                // ValueFilterACHP and the lead-fail bits are indexed by LeadFacility position, so
                // both must follow the current LeadFacility layout, as ConvertToHorizontal builds
                // it.
                short[] _bufToSend = latest.ValueFilterACHP;
                BitArray bitArrayLeadF = latest.getLeadFail();
                //valori di Fail passati come flag

                if (bitArrayLeadF[Enumeration.LeadFacility.Instance.FindPosition(SCPDefs.LEAD.I)] == false || SettingsCore.LeadFailMask == true)
                {               //se non sono in fail o se il mask è disabilitato
                    // A lead flagged as failed leaves its array entry at zero unless
                    // SettingsCore.LeadFailMask is true; with the mask set, the value is copied
                    // whatever the flag says. The same rule repeats for every lead below.
                    leadI[t] = _bufToSend[Enumeration.LeadFacility.Instance.FindPosition(SCPDefs.LEAD.I)];
                }
                if (bitArrayLeadF[Enumeration.LeadFacility.Instance.FindPosition(SCPDefs.LEAD.II)] == false || SettingsCore.LeadFailMask == true)
                {
                    leadII[t] = _bufToSend[Enumeration.LeadFacility.Instance.FindPosition(SCPDefs.LEAD.II)];
                }
                if (bitArrayLeadF[Enumeration.LeadFacility.Instance.FindPosition(SCPDefs.LEAD.V1)] == false || SettingsCore.LeadFailMask == true)
                {
                    leadV1[t] = _bufToSend[Enumeration.LeadFacility.Instance.FindPosition(SCPDefs.LEAD.V1)];
                }
                if (bitArrayLeadF[Enumeration.LeadFacility.Instance.FindPosition(SCPDefs.LEAD.V2)] == false || SettingsCore.LeadFailMask == true)
                {
                    leadV2[t] = _bufToSend[Enumeration.LeadFacility.Instance.FindPosition(SCPDefs.LEAD.V2)];
                }
                if (bitArrayLeadF[Enumeration.LeadFacility.Instance.FindPosition(SCPDefs.LEAD.V3)] == false || SettingsCore.LeadFailMask == true)
                {
                    leadV3[t] = _bufToSend[Enumeration.LeadFacility.Instance.FindPosition(SCPDefs.LEAD.V3)];
                }
                if (bitArrayLeadF[Enumeration.LeadFacility.Instance.FindPosition(SCPDefs.LEAD.V4)] == false || SettingsCore.LeadFailMask == true)
                {
                    leadV4[t] = _bufToSend[Enumeration.LeadFacility.Instance.FindPosition(SCPDefs.LEAD.V4)];
                }
                if (bitArrayLeadF[Enumeration.LeadFacility.Instance.FindPosition(SCPDefs.LEAD.V5)] == false || SettingsCore.LeadFailMask == true)
                {
                    leadV5[t] = _bufToSend[Enumeration.LeadFacility.Instance.FindPosition(SCPDefs.LEAD.V5)];
                }
                if (bitArrayLeadF[Enumeration.LeadFacility.Instance.FindPosition(SCPDefs.LEAD.V6)] == false || SettingsCore.LeadFailMask == true)
                {
                    leadV6[t] = _bufToSend[Enumeration.LeadFacility.Instance.FindPosition(SCPDefs.LEAD.V6)];
                }
                // Extra leads are found through LeadFacility.ExtraLeads[0] to [2], so this branch
                // needs three entries there.
                if (Enumeration.LeadFacility.Instance.NumOfLeads > 12)
                {
                    if (bitArrayLeadF[Enumeration.LeadFacility.Instance.FindPosition(Enumeration.LeadFacility.Instance.ExtraLeads[0])] == false || SettingsCore.LeadFailMask == true)
                    {
                        leadExtra1[t] = _bufToSend[Enumeration.LeadFacility.Instance.FindPosition(Enumeration.LeadFacility.Instance.ExtraLeads[0])];
                    }
                    if (bitArrayLeadF[Enumeration.LeadFacility.Instance.FindPosition(Enumeration.LeadFacility.Instance.ExtraLeads[1])] == false || SettingsCore.LeadFailMask == true)
                    {
                        leadExtra2[t] = _bufToSend[Enumeration.LeadFacility.Instance.FindPosition(Enumeration.LeadFacility.Instance.ExtraLeads[1])];
                    }
                    if (bitArrayLeadF[Enumeration.LeadFacility.Instance.FindPosition(Enumeration.LeadFacility.Instance.ExtraLeads[2])] == false || SettingsCore.LeadFailMask == true)
                    {
                        leadExtra3[t] = _bufToSend[Enumeration.LeadFacility.Instance.FindPosition(Enumeration.LeadFacility.Instance.ExtraLeads[2])];
                    }
                }
                if (latest.Pacemaker)
                {
                    // Spike time is the sample's time from the start, as ConvertToHorizontal reads
                    // it back. For example, with a sample time of 2, the fifth sample gives 8. The
                    // result is cast to ushort, so values above 65535 wrap around.
                    PacemarkList.Add((ushort)(t * SettingsCore.Sampletime));
                }
                t++;
            }

            grandeInputDaPassare.Add(leadI);
            grandeInputDaPassare.Add(leadII);
            grandeInputDaPassare.Add(leadV1);
            grandeInputDaPassare.Add(leadV2);
            grandeInputDaPassare.Add(leadV3);
            grandeInputDaPassare.Add(leadV4);
            grandeInputDaPassare.Add(leadV5);
            grandeInputDaPassare.Add(leadV6);
            if (Enumeration.LeadFacility.Instance.NumOfLeads > 12)
            {
                grandeInputDaPassare.Add(leadExtra1);
                grandeInputDaPassare.Add(leadExtra2);
                grandeInputDaPassare.Add(leadExtra3);
            }
            // The spike list is appended after the leads, so callers take it with Last() whatever
            // the lead count.
            grandeInputDaPassare.Add(PacemarkList);

            return grandeInputDaPassare;
        }

        /// <summary>
        /// Decodes the blob and returns the average beat as samples, with LP filtering off and no
        /// pacemaker marks. Returns null when the blob does not decode, and an empty list when the
        /// record has no average samples.
        /// </summary>
        public static List<Campione> GetAverages(Exam exam)
        {
            myLogger.Debug("BEGIN");
            Boolean filter_HP = false;

            using (SCP2000 scp_record = Decode(exam.ScpBlob))
            {
                if (scp_record == null)
                {
                    return null;
                }

                // The average set is fetched once; a set with zero samples counts as no average.
                SCP2000.LeadSet averageLeadSet = scp_record.SCPFetchAVGLeadsSet();
                if (averageLeadSet.SamplesCount == 0)
                {
                    myLogger.Warn("AVERAGE not found.");
                    return new List<Campione>();
                }

                // A non-zero LPFlt_Type makes ConvertToHorizontal build its filter with the
                // smoothing flag set. PrintOutInfo is dereferenced here, so it has to be set.
                filter_HP = exam.PrintOutInfo.LPFlt_Type != 0;
                int Resolution = (int)((1000.0 / averageLeadSet.SamplesDuration_us) * 1000.0);
                // The empty spike array leaves every Pacemaker flag false. ConvertAll turns each
                // returned object back into a Campione.
                List<Campione> campioniAverage = ConvertToHorizontal(averageLeadSet.LeadsCount, averageLeadSet.Samples,
                    Enumeration.LPFreq.OFF, filter_HP, averageLeadSet.SamplesCount, Resolution, new int[0]).ConvertAll(new Converter<object, Campione>(Campione.ObjectToCampione));
                return campioniAverage;
            }
        }

        /// <summary>
        /// Decodes the rhythm leads into samples for display. Along the way it copies printout
        /// settings from the exam into SettingsCore and rebuilds LeadFacility. These side effects
        /// happen before the samples are built, and ConvertToHorizontal then reads the updated
        /// SettingsCore values such as Rate.
        /// </summary>
        public static List<Campione> GetCampiones(Exam exam)
        {
            myLogger.Debug("BEGIN");
            Enumeration.LPFreq LPFreq = Enumeration.LPFreq.OFF;
            bool filter_HP = false;
            using (SCP2000 scp_record = Decode(exam.ScpBlob))
            {
                if (scp_record == null)
                {
                    return null;
                }

                float HPFreq;
                int intLPFreq;
                int filter;

                //se l'esame NON è filtrato allora SETTINGSCORE.FILTERMUSCOLAR=OFF
                // se invece è filtrato.. occorre ricuperare il filtro usato dalla SCP e mettere in SERVIZIO.SettingsCore.FilterMuscolar.
                // SETTINGSCORE.FILTERMUSCOLAR sara SO conseguente in:
                // -H12 displayECG cliccando l'icona lpFilter viene letto->SettingsCore.FilterMuscolar
                // -exam_edit.cs alla pressione del button Ok dove ci sono scritte le stesse istruzioni che vedi qui sotto, é ridondante si puo risparmiare.. ma occorre attenzione, classi nbe

                scp_record.SCPGetFilterInfo(out HPFreq, out intLPFreq, out filter, out filter_HP);
                // The last output of SCPGetFilterInfo becomes exam.Artifact. When it is set, the
                // exam's own FilterMuscolar becomes the global LP setting, and the printout LP
                // value below is skipped.
                exam.Artifact = filter_HP;
                if (exam.Artifact)
                    SettingsCore.FilterMuscolar = exam.FilterMuscolar;

                SCP2000.LeadSet rhythmLeadSet = scp_record.SCPFetchRhythmLeadsSet();
                UInt16[] SpikesWidth_us = scp_record.SCPGetSpikesWidth_us();
                int SpikesCount = scp_record.SCPGetSpikesCount();
                // Spike times are widened from UInt16 to int so ConvertToHorizontal can match them
                // against its computed sample times.
                int[] SpikesTime_ms = Array.ConvertAll<UInt16, int>(scp_record.SCPGetSpikesTime_ms(), val => val);

                // Each printout field overrides the matching SettingsCore value only when it is
                // present. Absent fields keep whatever the global setting held before this call.
                if (exam.PrintOutInfo != null)
                {
                    if (exam.PrintOutInfo.LPFlt_Hz.HasValue && !exam.Artifact)
                    {
                        SettingsCore.FilterMuscolar = Utilities.ConvertToSCPMFG(exam.PrintOutInfo.LPFlt_Hz.Value);
                    }
                    if (exam.PrintOutInfo.Layout != null)
                    {
                        // The layout conversion also takes the record's rhythm lead count.
                        SettingsCore.View = Utilities.ConvertToSCPMFG(exam.PrintOutInfo.Layout, rhythmLeadSet.LeadsCount);
                    }
                    if (exam.PrintOutInfo.Speed_mms.HasValue)
                    {
                        SettingsCore.Rate = exam.PrintOutInfo.Speed_mms.Value;
                    }
                    if (exam.PrintOutInfo.RhyLead1.HasValue)
                    {
                        SettingsCore.PrintRhythmLead1 = exam.PrintOutInfo.RhyLead1.Value;
                    }
                    if (exam.PrintOutInfo.RhyLead2.HasValue)
                    {
                        SettingsCore.PrintRhythmLead2 = exam.PrintOutInfo.RhyLead2.Value;
                    }
                    if (exam.PrintOutInfo.RhyLead3.HasValue)
                    {
                        SettingsCore.PrintRhythmLead3 = exam.PrintOutInfo.RhyLead3.Value;
                    }
                    if (exam.PrintOutInfo.LeadOrder.HasValue)
                    {
                        // LeadOrder true selects NORMAL and false selects CABRERA; Update writes
                        // it the same way.
                        if (exam.PrintOutInfo.LeadOrder.Value)
                        {
                            SettingsCore.Order = Enumeration.LEADS_ORDER.NORMAL;
                        }
                        else
                        {
                            SettingsCore.Order = Enumeration.LEADS_ORDER.CABRERA;
                        }
                    }
                }
                // The display LP frequency is whatever SettingsCore.FilterMuscolar ends up as
                // after the steps above. That is the exam's value when Artifact is set, otherwise
                // the printout value if present, otherwise the earlier global value.
                LPFreq = SettingsCore.FilterMuscolar;   // l'utilizzo di exam.FilterMuscolar viene effettuato piu avanti nell'edit button ok di exam_edit
                // The smoothing flag is taken from LPFlt_Type, replacing the value that
                // SCPGetFilterInfo gave.
                filter_HP = exam.PrintOutInfo.LPFlt_Type != 0;

                // Rebuilds LeadFacility with the record's lead count and the three print rhythm
                // leads, carrying over its current extra leads, progress lead and Cabrera flag.
                // Later reads of LeadFacility.Instance, including those inside
                // ConvertToHorizontal, see this new layout.
                Enumeration.LeadFacility.Create((Byte)rhythmLeadSet.LeadsCount, Enumeration.LeadFacility.Instance.ExtraLeads, new SCPDefs.LEAD[] { SettingsCore.PrintRhythmLead1, SettingsCore.PrintRhythmLead2, SettingsCore.PrintRhythmLead3 }, Enumeration.LeadFacility.Instance.ProgressLead, Enumeration.LeadFacility.Instance.IsCabrera);
                int Resolution = (int)((1000.0 / rhythmLeadSet.SamplesDuration_us) * 1000.0);
                // Unlike GetAverages, this call marks pacemaker samples using the record's spike
                // times.
                List<Campione> campioniRhythm = ConvertToHorizontal(rhythmLeadSet.LeadsCount, rhythmLeadSet.Samples,
                    LPFreq, filter_HP, rhythmLeadSet.SamplesCount, Resolution, SpikesTime_ms).ConvertAll(new Converter<object, Campione>(Campione.ObjectToCampione));
                return campioniRhythm;
            }
        }

        /// <summary>
        /// Compares patient ID, first name, last name, birth date and acquisition time between the
        /// Exam and its decoded record, in that order. It logs both values and returns false at the
        /// first mismatch, and also returns false when the blob does not decode. For the string
        /// fields, two nulls count as equal.
        /// </summary>
        public static bool Check(Exam exam)
        {
            myLogger.Debug("BEGIN");
            using (SCP2000 scp_record = Decode(exam.ScpBlob))
            {
                if (scp_record == null)
                {
                    return false;
                }

                if (exam.PatientId != scp_record.SCPGetString(TAGS.ID))
                {
                    myLogger.Warn("different value db<->scp:TAGS.ID");
                    myLogger.Warn("exam.PatientId=" + exam.PatientId);
                    myLogger.Warn("scp_record.SCPGetString(TAGS.ID)=" + scp_record.SCPGetString(TAGS.ID));
                    return false;
                }
                if (exam.Firstname != scp_record.SCPGetString(TAGS.FIRSTNAME))
                {
                    myLogger.Warn("different value db<->scp:TAGS.FIRSTNAME");
                    myLogger.Warn("exam.Firstname=" + exam.Firstname);
                    myLogger.Warn("scp_record.SCPGetString(TAGS.FIRSTNAME)=" + scp_record.SCPGetString(TAGS.FIRSTNAME));
                    return false;
                }
                if (exam.Lastname != scp_record.SCPGetString(TAGS.LASTNAME))
                {
                    myLogger.Warn("different value db<->scp:TAGS.LASTNAME");
                    myLogger.Warn("exam.Lastname=" + exam.Lastname);
                    myLogger.Warn("scp_record.SCPGetString(TAGS.LASTNAME)=" + scp_record.SCPGetString(TAGS.LASTNAME));
                    return false;
                }
                if (exam.BirthDate != scp_record.SCPGetDate(TAGS.BIRTHDATE))
                {
                    myLogger.Warn("different value db<->scp:TAGS.BIRTHDATE");
                    myLogger.Warn("exam.BirthDate=" + exam.BirthDate);
                    myLogger.Warn("scp_record.SCPGetDate(TAGS.BIRTHDATE)=" + scp_record.SCPGetDate(TAGS.BIRTHDATE));
                    return false;
                }
                if (exam.TimeOfAcquisition != scp_record.SCPGetDate(TAGS.EXAMHDATE))
                {
                    myLogger.Warn("different value db<->scp:TAGS.EXAMHDATE");
                    myLogger.Warn("exam.TimeOfAcquisition=" + exam.TimeOfAcquisition);
                    myLogger.Warn("scp_record.SCPGetDate(TAGS.EXAMHDATE)=" + scp_record.SCPGetDate(TAGS.EXAMHDATE));
                    return false;
                }
            }

            // END is logged only on success; every early return skips it.
            myLogger.Info("END");
            return true;
        }
        /// <summary>
        /// carivava a db tabella exam: PatientId, Firstname, Lastname, BirthDate, TimeOfAcquisition, Artifact, Stat, FilterMuscolar, ConfirmDate, Confirmed
        /// </summary>
        public static Boolean LoadSummary(Exam exam)
        {
            // Unlike Load, this method touches no global state and reads no samples. It returns
            // false only when the blob does not decode.
            myLogger.Trace("BEGIN");

            int intScpValue = 0;

            using (SCP2000 scp_record = Decode(exam.ScpBlob))
            {
                if (scp_record == null)
                {
                    return false;
                }

                // These four fields are copied even when the record holds null or empty values.
                exam.PatientId = scp_record.SCPGetString(TAGS.ID);
                exam.Firstname = scp_record.SCPGetString(TAGS.FIRSTNAME);
                exam.Lastname = scp_record.SCPGetString(TAGS.LASTNAME);
                exam.BirthDate = scp_record.SCPGetDate(TAGS.BIRTHDATE);

                float HPFreq;
                int intLPFreq;
                int filter;
                bool filter_HP;
                scp_record.SCPGetFilterInfo(out HPFreq, out intLPFreq, out filter, out filter_HP);
                exam.Artifact = filter_HP;  //in DatabaseManager dovrebbe essere usato per capire se è presente glw

                DateTime? timeOfAcquistion = scp_record.SCPGetDate(TAGS.EXAMHDATE);
                // When the acquisition time is absent, the exam keeps its previous value instead
                // of having it cleared.
                if (timeOfAcquistion.HasValue)
                {
                    exam.TimeOfAcquisition = timeOfAcquistion.Value;
                }

                // The SCPGetInteger return value is ignored, so the out value is used whatever it
                // holds. The enum casts below accept any int.
                scp_record.SCPGetInteger(TAGS.PATIENT_STAT, out intScpValue);
                exam.Stat = (Enumeration.PATIEN_STAT)intScpValue;
                scp_record.SCPGetInteger(TAGS.FILTER_LP, out intScpValue);
                exam.FilterMuscolar = (Enumeration.LPFreq)intScpValue;
                exam.ConfirmDate = scp_record.SCPGetDate(TAGS.OVERREAD_TIME);
                scp_record.SCPGetInteger(TAGS.CONFIRM, out intScpValue);
                exam.Confirmed = (Enumeration.EXAM_STATUS)intScpValue;
            }

            return true;
        }


        /// <summary>
        /// Decodes the blob and copies demographics, device data, filter settings, printout
        /// settings and confirmation data into the exam, then rebuilds LeadFacility and
        /// ViewFacility from the record's leads. With check set, the five identity fields are
        /// compared through Check instead of copied. With onlyDemographic set, it stops after the
        /// contact data and touches no global state. Returns false on a missing, one-byte or
        /// undecodable blob, or on a failed check.
        /// </summary>
        public static Boolean Load(Exam exam, Boolean check = true, Boolean onlyDemographic = false)
        {
            myLogger.Trace("BEGIN");

            int intScpValue = 0;
            int intScpUMValue = 0;

            // A blob shorter than two bytes is treated as missing.
            if (exam.ScpBlob == null || exam.ScpBlob.Length <= 1)
            {
                myLogger.Error("exam.ScpBlob==null");
                return false;
            }

            using (SCP2000 scp_record = Decode(exam.ScpBlob))
            {
                if (scp_record == null)
                {
                    return false;
                }

                if (check)
                {
                    // Check decodes the blob a second time on its own. On a mismatch the method
                    // returns before the exam is changed.
                    if (!Check(exam))
                    {
                        return false;
                    }
                }
                else
                {
                    //i parametri semplici, come stringhe o interi non richiedono di esser controllati
                    exam.PatientId = scp_record.SCPGetString(TAGS.ID);
                    exam.Firstname = scp_record.SCPGetString(TAGS.FIRSTNAME);
                    exam.Lastname = scp_record.SCPGetString(TAGS.LASTNAME);
                    exam.BirthDate = scp_record.SCPGetDate(TAGS.BIRTHDATE);
                }

                {   ///GENDER - DEMOGRAPHICS
                    scp_record.SCPGetInteger(TAGS.GENDER, out intScpValue);
                    exam.Gender = (Enumeration.PATIENT_GENDER)intScpValue;
                }
                {   ///AGE - DEMOGRAPHICS
                    // The AGE tag carries a value and a unit. When a birth date is present, the
                    // stored age is only compared and logged, never overwritten, and the date
                    // pattern is read. Without a birth date, the value and unit are copied unless
                    // the value is -1.
                    scp_record.SCPGetInteger(TAGS.AGE, out intScpValue, out intScpUMValue);
                    if (exam.BirthDate != null)
                    {
                        if (exam.Age != intScpValue)
                        {
                            myLogger.Warn("different value db<->scp:TAGS.AGE:" + exam.BirthDate + " rOut:" + intScpValue + " exam.Age:" + exam.Age);
                        }
                        if ((int)exam.AgeUnit != intScpUMValue)
                        {
                            myLogger.Warn("different value db<->scp:TAGS.AGEUNIT:" + exam.BirthDate + " rOut2:" + intScpUMValue + " exam.AgeUnit:" + exam.AgeUnit);
                        }
                        int intDobDatePattern = 0;
                        scp_record.SCPGetInteger(TAGS.DOB_DATE_PATTERN, out intDobDatePattern);
                        exam.DobDatePattern = (DOB_DATE_PATTERN)intDobDatePattern;
                    }
                    else if (intScpValue != -1)
                    {
                        exam.Age = intScpValue;
                        exam.AgeUnit = (Enumeration.AGE_TYPE)intScpUMValue;
                    }
                }
                {   ///RACE - DEMOGRAPHICS
                    scp_record.SCPGetInteger(TAGS.RACE, out intScpValue);
                    exam.Race = (Enumeration.PATIENT_RACE)intScpValue;
                }
                {   ///WEIGHT - DEMOGRAPHICS
                    scp_record.SCPGetInteger(TAGS.WEIGHT, out intScpValue, out intScpUMValue);
                    // A value of -1 keeps the exam's current weight. A unit of 0 keeps its current
                    // unit. Height below follows the same rule.
                    if (intScpValue != -1)
                    {
                        exam.Weight = intScpValue;
                        if (intScpUMValue != 0)
                        {
                            exam.WeightUM = (Enumeration.PATIENT_WEIGHT)intScpUMValue;
                        }
                    }
                }
                {   ///HEIGHT - DEMOGRAPHICS
                    scp_record.SCPGetInteger(TAGS.HEIGHT, out intScpValue, out intScpUMValue);
                    if (intScpValue != -1)
                    {
                        exam.Height = intScpValue;
                        if (intScpUMValue != 0)
                        {
                            exam.HeightUM = (Enumeration.PATIENT_HEIGHT)intScpUMValue;
                        }
                    }
                }

                {   ///MAIL
                    // Mail, address and phone are copied even when empty, so they overwrite
                    // whatever the exam held.
                    exam.Mail = scp_record.SCPGetString(TAGS.EMAIL);
                }
                {   ///ADDRESS
                    exam.Address = scp_record.SCPGetString(TAGS.RESIDENCE);
                }
                {   ///MOBILE
                    exam.Mobile = scp_record.SCPGetString(TAGS.PHONE);
                }

                // Returning here skips everything below, including the lead count, the sample
                // resolution and the LeadFacility and ViewFacility rebuild.
                if (onlyDemographic)
                {
                    return true;
                }

                // SOFTWARE INFORMATION
                {   ///- object: ManagmentExam.companySoftware = SoftwareInformation.COMPANY_SOFTWARE
                    exam.CompanySoftware = scp_record.SCPGetString(SCPDefs.TAGS.COMPANY_SOFTWARE);
                }
                {   ///- object: ManagmentExam.acquisitionModel = SoftwareInformation.ACQUISITION_DEVICE_MODEL
                    exam.AcquisitionModel = scp_record.SCPGetString(SCPDefs.TAGS.ACQUISITION_DEVICE_MODEL);
                }
                {   ///- object: ManagmentExam.acquisitionSerialNumber = SoftwareInformation.ACQUISITION_DEVICE_SERIAL_NUMBER
                    exam.AcquisitionSerialNumber = scp_record.SCPGetString(SCPDefs.TAGS.ACQUISITION_DEVICE_SERIAL_NUMBER);
                }
                // SOFTWARE_DETAILS holds a name and a version separated by a comma, so "Tool,2.1"
                // gives the name "Tool" and the version "2.1". A string with no comma fails at
                // index 1, and the catch then stores the whole string as the name and leaves
                // VersionSoftware unchanged. Anything after a second comma is dropped.
                string strSCPSoftwareDetails = scp_record.SCPGetString(SCPDefs.TAGS.SOFTWARE_DETAILS);
                try
                {
                    string[] arrStrSCPSoftwareDetails = strSCPSoftwareDetails.Split(new char[] { ',' });
                    exam.SoftwareName = arrStrSCPSoftwareDetails[0];
                    exam.VersionSoftware = arrStrSCPSoftwareDetails[1];
                }
                catch (Exception)
                {
                    exam.SoftwareName = strSCPSoftwareDetails;
                    myLogger.Info("exam.SoftwareDetails invalid:" + strSCPSoftwareDetails);
                }
                {   ///- object: ManagmentExam.acquisitionAC = FILTER_AC
                    scp_record.SCPGetInteger(SCPDefs.TAGS.FILTER_AC, out intScpValue);
                    // SCP2000.ConvertFromEnumAC maps the stored code to the AC enum; Update writes
                    // the tag with ConvertToEnumAC.
                    exam.AcquisitionAC = (Enumeration.ACFreq)SCP2000.ConvertFromEnumAC(intScpValue);
                }
                {   ///- object: ManagmentExam.cart = LOCATION_CODE
                    int iCartValue = 0;
                    scp_record.SCPGetInteger(SCPDefs.TAGS.LOCATION_CODE, out iCartValue);
                    try
                    {
                        exam.Cart = iCartValue;
                    }
                    catch (Exception)
                    {
                        myLogger.Warn("exam.Cart invalid");
                    }
                } {   ///- object: ManagmentExam.departmentId = DEPARTMENT_CODE
                    int iDepartmentCodeValue = 0;
                    scp_record.SCPGetInteger(SCPDefs.TAGS.DEPARTMENT_CODE, out iDepartmentCodeValue);
                    try
                    {
                        exam.DepartmentId = iDepartmentCodeValue;
                    }
                    catch (Exception)
                    {
                        myLogger.Warn("exam.DepartmentId invalid");
                    }
                }
                {   ///- object: ManagmentExam.departmentHeader = DEPARTMENT_STRING
                    exam.DepartmentHeader = scp_record.SCPGetString(SCPDefs.TAGS.DEPARTMENT_STRING);
                }

                {   ///DemographicLeftPanel.diastolic = TAGS.BLOOD_PRESSURE
                    // BLOOD_PRESSURE packs two integers: the first becomes systolic and the second
                    // diastolic. Both are skipped when the first is -1. Update writes them in the
                    // same order.
                    scp_record.SCPGetInteger(SCPDefs.TAGS.BLOOD_PRESSURE, out intScpValue, out intScpUMValue);
                    if (intScpValue != -1)
                    {
                        exam.Systolic = intScpValue;
                        exam.Distolic = intScpUMValue;
                    }
                }
                {   ///exam.DrugTherapy = DRUG_THERAPY.value
                    exam.DrugTherapy = scp_record.SCPGetString(SCPDefs.TAGS.DRUG_THERAPY);
                }
                {   ///exam.Note = COMMENT.value
                    exam.Note = scp_record.SCPGetString(SCPDefs.TAGS.COMMENT);
                }
                {   ///exam.Technician = TECHNICIAN_CODE.value
                    exam.Technician = scp_record.SCPGetString(SCPDefs.TAGS.TECHNICIAN_CODE);
                }
                {   ///exam.SPO2 = SPO2.value
                    scp_record.SCPGetInteger(SCPDefs.TAGS.SPO2, out intScpValue);
                    if (intScpValue != -1)
                    {
                        exam.SPO2 = intScpValue;
                    }
                }
                {   ///exam.INDICATION = INDICATION.value
                    exam.Indication = scp_record.SCPGetString(SCPDefs.TAGS.INDICATION);
                }
                {   ///exam.AccessionNumber = ACCESSION_NUMBER.value
                    exam.AccessionNumber = scp_record.SCPGetString(SCPDefs.TAGS.ACCESSION_NUMBER);
                }
                {   ///exam.timeOfAcquisition = EXAMHDATE
                    DateTime? timeOfAcquistion = scp_record.SCPGetDate(TAGS.EXAMHDATE);
                    if (timeOfAcquistion.HasValue)
                    {
                        exam.TimeOfAcquisition = timeOfAcquistion.Value;
                    }
                }
                {   ///exam.Stat = PATIENT_STAT.value
                    scp_record.SCPGetInteger(TAGS.PATIENT_STAT, out intScpValue);
                    
                    exam.Stat = (Enumeration.PATIEN_STAT)intScpValue;
                }
                {   ///exam.FilterHP = FILTER_HP.value
                    scp_record.SCPGetInteger(TAGS.FILTER_HP, out intScpValue);
                    // Any non-zero stored value maps to FREQ_0_17 and zero maps to OFF, so no
                    // other HP option can come back from here.
                    exam.FilterHP = intScpValue == 0 ? Enumeration.HPFreq.OFF : Enumeration.HPFreq.FREQ_0_17;
                }
                {   ///exam.FilterMuscolar = FILTER_LP.intScpValue   //USATO IN DatabaseManager
                    // The second value of FILTER_LP is the bit Update writes from exam.Artifact.
                    // Here it is only logged.
                    scp_record.SCPGetInteger(TAGS.FILTER_LP, out intScpValue, out intScpUMValue);
                    exam.FilterMuscolar = (Enumeration.LPFreq)intScpValue;
                    Boolean filteredExam = Convert.ToBoolean(intScpUMValue); // SU NSC realizzata con SM(0) o definitiva(1)
                    myLogger.Trace("Exam scp is filtered?" + filteredExam);
                }
                {   ///////exam.PrintOutInfo = PRINTOUT_INFO.   
                    exam.PrintOutInfo = scp_record.SCPPrintoutInfo;
                    /// Questo viene sovrascritto in certi esami, pare, valorizzato con il filtro già applicato a video.
                    /// ogni apertura saranno copiati su tutta l'area stampa. Non posso lasciare questa cosa anche nella 
                    /// scp di sorgente ma mi aspetto non più di X-Y valori perche questa impostazione di lpFiltro viene tenuta
                    /// in considerazionde anche qui in quanto a settingsCore.FilterMuscolar, come mai non c'è quella di settingsCore.Rate?
                    if (exam.GetType() == typeof(WorkingList))
                    {
                        // For an exam whose runtime type is exactly WorkingList, the printout LP
                        // setting is replaced with the current global filter and smoothing choice.
                        // Subclasses of WorkingList do not match this type test.
                        exam.PrintOutInfo.SetLPFilt((UInt16)SettingsCore.FilterMuscolar, (byte)(SettingsCore.SmoothingFilter ? 1 : 0));
                    }
                }
                {   //////////exam.Artifact = FILTER_ARTIFACT.   
                    float HPFreq;
                    int intLPFreq;
                    int filter;
                    bool filter_HP;
                    scp_record.SCPGetFilterInfo(out HPFreq, out intLPFreq, out filter, out filter_HP);
                    // Artifact is taken from the filter info here, the same way LoadSummary and
                    // GetCampiones take it.
                    exam.Artifact = filter_HP;  //in DatabaseManager dovrebbe essere usato per capire se è presente glw
                }
                {   ///exam.ConfirmDate = OVERREAD_TIME.
                    exam.ConfirmDate = scp_record.SCPGetDate(TAGS.OVERREAD_TIME);
                }
                {
                    exam.Physician = scp_record.SCPGetString(SCPDefs.TAGS.OVERREADER);
                }
                {
                    scp_record.SCPGetInteger(TAGS.CONFIRM, out intScpValue);
                    exam.Confirmed = (Enumeration.EXAM_STATUS)intScpValue;
                }
                { //ManagmentExam.overall
                    scp_record.SCPGetInteger(SCPDefs.TAGS.EXAMATTR_ONLINE, out intScpValue);
                    exam.Overall = (Enumeration.EXAM_OVERALL)intScpValue;
                }
                { //ManagmentExam.conclusion
                    exam.Conclusion = scp_record.SCPGetString(SCPDefs.TAGS.INTERPRETATION);
                }

                /////QUERY ORDER(ORDERSTORE) TAGS.VISIT_ID to be spowned in tab of examDetail
                /////CORD_ID_ACCESSION_NO to be spowned in tab of examDetail
                string stringOrderTag = scp_record.SCPGetString(SCPDefs.TAGS.QUERY_ORDER);
                // The three order tags are joined with "|" and only logged. Of these, only
                // ACCESSION_NUMBER is stored on the exam, above.
                stringOrderTag = stringOrderTag + "|" + scp_record.SCPGetString(SCPDefs.TAGS.ACCESSION_NUMBER_2_HIS);
                stringOrderTag = stringOrderTag + "|" + scp_record.SCPGetString(SCPDefs.TAGS.ACCESSION_NUMBER);
                myLogger.Debug("ORDERSTORE|VISIT_ID|ACCESSIONNUMBER=" + stringOrderTag);

                //////how many channels on scp, do I have extraleads?
                SCP2000.LeadSet scp2000_LeadSet = scp_record.SCPFetchRhythmLeadsSet();
                SCPDefs.LEAD[] scp2000_LeadInExtra = null;

                // The lead count is narrowed to a byte. Zero means the record holds no rhythm
                // samples.
                Byte numofleads = (Byte)(scp2000_LeadSet.LeadsCount);
                int myLogger_scpgetleadCount = 0;
                // With no samples, the resolution, extra leads and lead count come from the
                // current settings and LeadFacility. The method then returns before LeadFacility
                // and ViewFacility are rebuilt.
                if (numofleads == 0)
                {
                    ///se la SCP non ha campioni è inesistente, allora sveglia! devi usare i settings core e non quelli dell'esame eventua.
                    exam.SampleResolution = (int)SettingsCore.SampleResolution;

                    exam.SetLeadsExtra(Enumeration.LeadFacility.Instance.ExtraLeads);//--> in my database the file called ManagmentExam.cs
                    exam.SetLeadsCount(Enumeration.LeadFacility.Instance.NumOfLeads);//--> in my database the file called ManagmentExam.cs
                    return true;
                }
                // With more than 12 leads, the IDs of the leads at indexes 12, 13 and 14 become
                // the extra leads, so such a set must hold at least 15 leads. With 12 or fewer,
                // the array stays null and the exam's extra leads are left as they are.
                if (numofleads > 12)
                {
                    scp2000_LeadInExtra = new SCPDefs.LEAD[3]{
                        scp2000_LeadSet.Samples[12].LeadID,
                        scp2000_LeadSet.Samples[13].LeadID,
                        scp2000_LeadSet.Samples[14].LeadID
                    };
                }
                // Same samples-per-second formula as elsewhere: 1000 µs per sample gives 1000, and
                // 2000 µs gives 500. GetBandwithArtifact later compares this stored value with
                // 1000.
                myLogger_scpgetleadCount = (int)((1000.0 / scp2000_LeadSet.SamplesDuration_us) * 1000.0);
                exam.SampleResolution = myLogger_scpgetleadCount;

                exam.SetLeadsCount(numofleads);//--> in my database the file called ManagmentExam.cs
                if (scp2000_LeadInExtra != null)
                {
                    exam.SetLeadsExtra(scp2000_LeadInExtra);     //--> in my database the file called ManagmentExam.cs
                }
                SCPDefs.LEAD[] extraLead = new SCPDefs.LEAD[3];
                if (
                        (exam.PrintOutInfo.RhyLead1 != null)
                        &&
                        (exam.PrintOutInfo.RhyLead2 != null)
                        &&
                        (exam.PrintOutInfo.RhyLead3 != null)
                    )
                {
                    // The printout rhythm leads are used only when all three are set; otherwise
                    // all three come from settings, never a mix of the two.
                    extraLead = new SCPDefs.LEAD[3] { exam.PrintOutInfo.RhyLead1 ?? SCPDefs.LEAD.UNUSED, exam.PrintOutInfo.RhyLead2 ?? SCPDefs.LEAD.UNUSED, exam.PrintOutInfo.RhyLead3 ?? SCPDefs.LEAD.UNUSED };
                }
                else
                {
                    extraLead = new SCPDefs.LEAD[3] { SettingsCore.PrintRhythmLead1, SettingsCore.PrintRhythmLead2, SettingsCore.PrintRhythmLead3 };
                }
                // Rebuilds the global lead layout from this exam: lead count, extra leads (null
                // with 12 or fewer), rhythm leads, the settings' progress lead and the Cabrera
                // order. ViewFacility is then rebuilt from the new lead count, so it must come
                // second.
                Enumeration.LeadFacility.Create(numofleads, scp2000_LeadInExtra, extraLead, SettingsCore.ProgressbarLead, SettingsCore.Order == Enumeration.LEADS_ORDER.CABRERA);
                Enumeration.ViewFacility.Create(Enumeration.LeadFacility.Instance.NumOfLeads);
            }
            myLogger.Info("END");
            return true;
        }

        /// <summary>
        /// Pads the sample list, saves it into the exam's blob through New or Update, decodes the
        /// result and runs arrhythmia detection on it. Returns the detection result together with
        /// the first interpretation line that lacks "***", or an empty string. The padding changes
        /// the caller's list in place, and the exam's blob is replaced.
        /// </summary>
        public static (bool, string) IsArrhytmiaDetection(Exam exam, List<Campione> bufSampleFiltered, int sampleValueInMs)
        {
            myLogger.Debug("IsArrhytmiaDetection");

            // The count is cast to short, so lists above 32767 samples wrap. The list must not be
            // empty, since First() is read below.
            short BufferSize = (short)bufSampleFiltered.Count();

            // Target length in samples is 10000 / sampleValueInMs, using integer division. At 2 ms
            // per sample that is 5000.
            int Resolution = 10000 / sampleValueInMs;
            // The number of lead values per sample, plus four, is passed as the first argument to
            // RASamplesInput.
            int SampleRateOfChannels = bufSampleFiltered.First().ValueFilterACHP.Count() + 4; //here 16                      
            myLogger.Trace("bufSampleFiltered.Count=" + BufferSize);
            List<Campione> bufCampioniDopoCiclo = new List<Campione>();
            // A shorter buffer is padded at the front with empty samples up to the target length.
            // For 4000 samples at 2 ms, 1000 empty samples go in at index 0, shifting the real
            // data later.
            if (BufferSize < Resolution)
            {
                for (int i = 0; i < (Resolution - BufferSize); i++)
                {
                    bufCampioniDopoCiclo.Add(Campione.Empty());
                }
                bufSampleFiltered.InsertRange(0, bufCampioniDopoCiclo);
            }
            // New first sets device, software, department and filter fields from settings, then
            // calls Update, which writes the exam's current values. Both pass false for
            // saveAutoInterpretation, so exam.Conclusion is written to INTERPRETATION during the
            // save.
            if (exam.ScpBlob == null)
            {
                New(exam, bufSampleFiltered, false);
            }
            else
            {
                Update(exam, bufSampleFiltered, false);
            }
            using (SCP2000 scp_record = Decode(exam.ScpBlob))
            {
                //initiaite subprocess-related variables, includes parsing pacemakers and filling in samples. Note BufferSize and/or Resolution INCREASED BY Cyrinor.DisplayECGsingle.SCPHelper.cs
                List<Object> entry = ConvertToVertical(bufSampleFiltered);
                //RASpikesList parse pacemakers
                RASpikesList raSpikesList = new RASpikesList((entry.Last<Object>() as List<UInt16>).ToArray());
                // More than 50 spikes clears the spike list and forces the quality override flag,
                // which is also passed to the analysis below.
                if (raSpikesList.SpikesCount > 50)
                {
                    myLogger.Warn("forcing IsQAOverride, raSpikesList.SpikesCount > 50 =" + raSpikesList.SpikesCount);
                    raSpikesList = new RASpikesList();
                    exam.IsQAOverride = true;
                }

                myLogger.Trace("RestingAnalysis.RASamplesInput");
                //build INPUT
                RASamplesInput input = new RASamplesInput(SampleRateOfChannels, Resolution, raSpikesList);
                myLogger.Trace("RestingAnalysis.RASamplesInput_end");

                ////Io esportavo signori soltanto le derivazioni registrate in sede di esame, sai le extra solo in caso di 12 derivazioni

                input.Leads[(short)RALeadDefs.Position.POS_I].Samples = entry[0] as short[];
                input.Leads[(short)RALeadDefs.Position.POS_II].Samples = entry[1] as short[];
                input.Leads[(short)RALeadDefs.Position.POS_V1].Samples = entry[2] as short[];
                input.Leads[(short)RALeadDefs.Position.POS_V2].Samples = entry[3] as short[];
                input.Leads[(short)RALeadDefs.Position.POS_V3].Samples = entry[4] as short[];
                input.Leads[(short)RALeadDefs.Position.POS_V4].Samples = entry[5] as short[];
                input.Leads[(short)RALeadDefs.Position.POS_V5].Samples = entry[6] as short[];
                input.Leads[(short)RALeadDefs.Position.POS_V6].Samples = entry[7] as short[];
                //in caso di derivazioni estese, prendi gli eventuali 3 extra
                if (input.NLeads > 12)
                {
                    // Entries 8 to 10 are extra leads only when the layout had more than 12 leads.
                    // Their IDs here come from exam.LeadsExtra.
                    input.Leads[12].Samples = entry[8] as short[];
                    input.Leads[13].Samples = entry[9] as short[];
                    input.Leads[14].Samples = entry[10] as short[];
                    input.SetExtraLeadID(exam.LeadsExtra[0], exam.LeadsExtra[1], exam.LeadsExtra[2]);
                }
                input.QAOverride = exam.IsQAOverride;

                // Analysis always runs here and always asks for the short interpretation, whatever
                // the interpretation settings DoInterpretation reads.
                AnalysisInput analisysInput = new AnalysisInput();
                analisysInput.omitAnalysis = false;
                analisysInput.shortInterpretation = true;
                analisysInput._ageDays = exam.AgeDays;
                analisysInput.SetGender((SCPDefs.SEX)exam.Gender);
                analisysInput.SetRace((SCPDefs.RACE)exam.Race);

                // The settings language is cast straight to RALanguage, except en_US, which maps
                // to EN.
                RALanguage language = (RALanguage)SettingsCore.Language;
                if (SettingsCore.Language == Enumeration.LANGUAGE.en_US)
                {
                    language = RALanguage.EN;
                }

                Boolean result = false;
                lock (_LOCK_FOR_ANALISYS)
                {
                    result = RASCPArrhythmiaDetection(scp_record, input, language, analisysInput);
                }
                
                // Stays empty when detection returns false.
                string manualInterpretation = string.Empty;
                if (result)
                {
                    // The interpretation is split on newlines, and the first line without "***" is
                    // returned. For "*** a ***\nSinus rhythm" the result is "Sinus rhythm". When
                    // every line contains "***", the result stays empty.
                    string[] listInterpretation = scp_record.SCPGetString(SCPDefs.TAGS.INTERPRETATION)?.Split('\n');
                    for (int i = 0; i < listInterpretation.Length; i++)
                    {
                        if (!listInterpretation[i].Contains("***"))
                        {
                            manualInterpretation = listInterpretation[i];
                            break;
                        }
                    }
                }
                return (result, manualInterpretation);
            }
        }

        /// <summary>
        /// Uses the same padding and per-lead conversion as IsArrhytmiaDetection but works on the
        /// samples alone. It writes no blob, passes no spike list or quality flag, and takes the
        /// extra lead IDs from LeadFacility instead of the exam. Returns the lead reversal result
        /// and pads the caller's list in place.
        /// </summary>
        public static bool IsLeadReverse(List<Campione> bufSampleFiltered, int sampleValueInMs)
        {
            myLogger.Debug("IsLeadReverse");
            
            //Prepare buffer in caso di negative resolution (cmq dopo aver interpretato per i battiti)
            //inserimento di campioni nulli necessari per il riconoscimento di possibili LeadFail oppure LeadReverse

            short BufferSize = (short)bufSampleFiltered.Count();

            // Same target length as IsArrhytmiaDetection: 10000 / sampleValueInMs, so 5000 samples
            // at 2 ms.
            int Resolution = 10000 / sampleValueInMs;
            int SampleRateOfChannels = bufSampleFiltered.First().ValueFilterACHP.Count() + 4; //here 16
            myLogger.Trace("bufSampleFiltered.Count=" + BufferSize.ToString());
            List<Campione> bufCampioniDopoCiclo = new List<Campione>();
            if (BufferSize < Resolution)
            {
                for (int i = 0; i < (Resolution - BufferSize); i++)
                {
                    bufCampioniDopoCiclo.Add(Campione.Empty());
                }
                bufSampleFiltered.InsertRange(0, bufCampioniDopoCiclo);
            }

            //initiaite subprocess-related variables, includes parsing pacemakers and filling in samples. Note BufferSize and/or Resolution INCREASED BY Cyrinor.DisplayECGsingle.SCPHelper.cs
            List<Object> entry = ConvertToVertical(bufSampleFiltered);

            myLogger.Trace("RestingAnalysis.RASamplesInput");
            //build INPUT
            RASamplesInput input = new RASamplesInput(SampleRateOfChannels, Resolution);
            myLogger.Trace("RestingAnalysis.RASamplesInput_end");

            ////Io esportavo signori soltanto le derivazioni registrate in sede di esame, sai le extra solo in caso di 12 derivazioni

            input.Leads[(short)RALeadDefs.Position.POS_I].Samples = entry[0] as short[];
            input.Leads[(short)RALeadDefs.Position.POS_II].Samples = entry[1] as short[];
            input.Leads[(short)RALeadDefs.Position.POS_V1].Samples = entry[2] as short[];
            input.Leads[(short)RALeadDefs.Position.POS_V2].Samples = entry[3] as short[];
            input.Leads[(short)RALeadDefs.Position.POS_V3].Samples = entry[4] as short[];
            input.Leads[(short)RALeadDefs.Position.POS_V4].Samples = entry[5] as short[];
            input.Leads[(short)RALeadDefs.Position.POS_V5].Samples = entry[6] as short[];
            input.Leads[(short)RALeadDefs.Position.POS_V6].Samples = entry[7] as short[];
            //in caso di derivazioni estese, prendi gli eventuali 3 extra
            if (input.NLeads > 12)
            {
                input.Leads[12].Samples = entry[8] as short[];
                input.Leads[13].Samples = entry[9] as short[];
                input.Leads[14].Samples = entry[10] as short[];
                // Extra lead IDs come from the global LeadFacility here, not from an exam.
                input.SetExtraLeadID(Enumeration.LeadFacility.Instance.ExtraLeads[0], Enumeration.LeadFacility.Instance.ExtraLeads[1], Enumeration.LeadFacility.Instance.ExtraLeads[2]);
            }

            //code imported from ecg_opera_data_manager
            Boolean result = false;
            lock (_LOCK_FOR_ANALISYS)
            {
                result = RASCPLeadReversalDetection(input);
            }

            return result;
        }

        /// <summary>
        /// Unless skipInterpretation is true, builds the quality flag and the analysis input from
        /// the samples and runs RASCPAnalysis on scp_record. When saveAutoInterpretation is false,
        /// it then writes exam.Conclusion into INTERPRETATION. On success it reads INTERPRETATION
        /// and EXAMATTR_ONLINE back into exam.Conclusion and exam.Overall. Returns false only when
        /// writing the manual conclusion fails. Update passes the record's filtered flag as
        /// skipInterpretation.
        /// </summary>
        public static Boolean DoInterpretation(Exam exam, SCP2000 scp_record, List<Campione> _bufSampleFiltered, bool saveAutoInterpretation, Boolean skipInterpretation)
        {
            myLogger.Debug("BEGIN");
            if (skipInterpretation == false)
            {
                // The quality flag is recomputed from scratch on each call. It is cleared here,
                // then set by too many spikes, any lead fail, or too many bad samples below.
                exam.IsQAOverride = false;   //reset every loop, POSSIBLY only in TRIGGER and not in battito.

                short BufferSize = (short)_bufSampleFiltered.Count();
                myLogger.Trace("_bufSampleFiltered.Count=" + BufferSize);
                //initiaite subprocess-related variables, includes parsing pacemakers and filling in samples. Note BufferSize and/or Resolution INCREASED BY Cyrinor.DisplayECGsingle.SCPHelper.cs
                List<Object> entry = ConvertToVertical(_bufSampleFiltered);

                AnalysisInput analisysInput = new AnalysisInput();
                // Analysis is omitted unless the interpretation type is AUTOMATIC and
                // interpretation is not OFF. It is always omitted for vectorcardiogram exams.
                // shortInterpretation is set only for SHORT.
                if ((SettingsCore.InterpretationType == Enumeration.INTERPRETATION_TYPE.AUTOMATIC) && (SettingsCore.Interpretation != Enumeration.INTERPRETATION.OFF))
                    analisysInput.omitAnalysis = false; else analisysInput.omitAnalysis = true;
                if (SettingsCore.Interpretation == Enumeration.INTERPRETATION.SHORT)
                    analisysInput.shortInterpretation = true; else analisysInput.shortInterpretation = false;
                if (exam.Type == Enumeration.EXAM_TYPE.VECTOR_CARDIOGRAM)
                    analisysInput.omitAnalysis = true;
                analisysInput._ageDays = exam.AgeDays;
                analisysInput.SetGender((SCPDefs.SEX)exam.Gender);
                analisysInput.SetRace((SCPDefs.RACE)exam.Race);

                //RASpikesList parse pacemakers
                RASpikesList raSpikesList = new RASpikesList((entry.Last<Object>() as List<UInt16>).ToArray());
                ////EMAIL 39 - check limit of pacemakers or editing not possible, is it really a limit, SHOUD BE REMOVED!
                if (raSpikesList.SpikesCount > 50)
                {
                    myLogger.Warn("forcing IsQAOverride, raSpikesList.SpikesCount > 50 =" + raSpikesList.SpikesCount);
                    raSpikesList = new RASpikesList();
                    exam.IsQAOverride = true;
                }
                else
                {
                    //andiamo a modificare la logica del QA override - vogliamo che in caso di lead fail il QaOver sia riconosciuto
                    //role of QAOverride param is to skip the call of Edit() in windows like
                    //exam_edit:btn_ok->saveExam
                    //displayecg:btn_done
                    //examdetail: never
                    //workinglist: all those who call saveExam() by code i.e. ManagmentExam.New(exam, _bufSampleFiltered, false);
                    exam.IsQAOverride = _bufSampleFiltered.Any(c => c.LeadFail != 0);

                    // Any sample with a non-zero LeadFail sets the flag. This branch is reached
                    // only with 50 or fewer spikes.
                    if (exam.IsQAOverride)
                    {
                        myLogger.Warn("forcing IsQAOverride, there's some Lead Fail in samples");
                    }
                }

                // QA_override se ci sono più di X seq di campioni non buoni
                short iPacketWrong = 0;
                // Counters over the buffer: the total number of samples that are not IsGood, and
                // the length of the current and the longest run of such samples.
                short iPacketWrongSeq = 0;
                short iPacketWrongMaxSeq = 0;
                // The limits are halved only when the buffer holds exactly 5000 samples; any other
                // length uses the full limits. With QAOverMaxPkgWrong at 40, a 5000-sample buffer
                // is flagged above 20 bad samples, but a 2500-sample buffer only above 40.
                float minimumLimitforis500hz = 1;
                if (BufferSize == SAMPLES_IN_10S_AT_500hz)
                {
                    minimumLimitforis500hz = 0.5f;
                }
                for (int i = 0; i < BufferSize; ++i)
                {
                    // A good sample closes the current bad run and records it if it is the longest
                    // so far. The maximum is updated only at that point.
                    if (_bufSampleFiltered[i].IsGood)
                    {
                        if (iPacketWrongMaxSeq < iPacketWrongSeq)
                        {
                            iPacketWrongMaxSeq = iPacketWrongSeq;
                        }
                        iPacketWrongSeq = 0;
                    }
                    else
                    {
                        iPacketWrong++;
                        iPacketWrongSeq++;
                    }
                }
                // Exceeding either limit, compared strictly greater than, sets the quality flag.
                if (iPacketWrong > SettingsCore.QAOverMaxPkgWrong * minimumLimitforis500hz || iPacketWrongMaxSeq > SettingsCore.QAOverMaxPkgWrongSeq * minimumLimitforis500hz)
                {
                    //iPacketWrongSeq exit last in forward
                    myLogger.Warn(string.Format("Mark ECG as low quality for iPacketWrong {0} or iPacketWrongMaxSeq {1} beyond limits: {2} and {3} (iPacketWrongSeq={4})", iPacketWrong, iPacketWrongMaxSeq, SettingsCore.QAOverMaxPkgWrong * minimumLimitforis500hz, SettingsCore.QAOverMaxPkgWrongSeq * minimumLimitforis500hz, iPacketWrongSeq));
                    exam.IsQAOverride = true;
                }

                // The input is sized by exam.LeadsCount and the buffer length.
                // IsArrhytmiaDetection instead passes the channel count plus four and the
                // ten-second target length.
                myLogger.Trace("RestingAnalysis.RASamplesInput");
                //build INPUT
                RASamplesInput input = new RASamplesInput(exam.LeadsCount, (int)BufferSize, raSpikesList);
                myLogger.Trace("RestingAnalysis.RASamplesInput_end");

                ////Io esportavo signori soltanto le derivazioni registrate in sede di esame, sai le extra solo in caso di 12 derivazioni

                input.Leads[(short)RALeadDefs.Position.POS_I].Samples = entry[0] as short[];
                input.Leads[(short)RALeadDefs.Position.POS_II].Samples = entry[1] as short[];
                input.Leads[(short)RALeadDefs.Position.POS_V1].Samples = entry[2] as short[];
                input.Leads[(short)RALeadDefs.Position.POS_V2].Samples = entry[3] as short[];
                input.Leads[(short)RALeadDefs.Position.POS_V3].Samples = entry[4] as short[];
                input.Leads[(short)RALeadDefs.Position.POS_V4].Samples = entry[5] as short[];
                input.Leads[(short)RALeadDefs.Position.POS_V5].Samples = entry[6] as short[];
                input.Leads[(short)RALeadDefs.Position.POS_V6].Samples = entry[7] as short[];
                //in caso di derivazioni estese, prendi gli eventuali 3 extra
                if (input.NLeads > 12)
                {
                    input.Leads[12].Samples = entry[8] as short[];
                    input.Leads[13].Samples = entry[9] as short[];
                    input.Leads[14].Samples = entry[10] as short[];
                    // With more than 12 leads, the extra lead IDs come from exam.LeadsExtra, as in
                    // IsArrhytmiaDetection.
                    input.SetExtraLeadID(exam.LeadsExtra[0], exam.LeadsExtra[1], exam.LeadsExtra[2]);
                }
                // The final quality flag travels with the input into the analysis.
                input.QAOverride = exam.IsQAOverride;

                myLogger.Trace("RestingAnalysis.RASCPAnalysis");

                RALanguage language = (RALanguage)SettingsCore.Language;
                if (SettingsCore.Language == Enumeration.LANGUAGE.en_US)
                {
                    language = RALanguage.EN;
                }
                lock (_LOCK_FOR_ANALISYS)
                {
                    RASCPAnalysis(scp_record, input, language, analisysInput);
                }
                myLogger.Trace("RestingAnalysis.RASCPAnalysis_end");
            }


            ///occhio di fare attenzione perchè scp_record.SCPPutString senza pre-verifica che esista.. da valore 0 cmq e alza un flag di errore alla fonte.
            if (!saveAutoInterpretation)
            {
                // A manual conclusion is written before being read back. A zero return from
                // SCPPutString ends the method with false, before Conclusion and Overall are
                // refreshed.
                if (scp_record.SCPPutString(TAGS.INTERPRETATION, exam.Conclusion) == 0)
                {
                    myLogger.Debug("manualInterpretation_erroronsave");
                    return false;
                }
            }

            // With saveAutoInterpretation true, this picks up whatever INTERPRETATION now holds
            // after the analysis step. Otherwise it reads back the manual text just written.
            exam.Conclusion = scp_record.SCPGetString(SCPDefs.TAGS.INTERPRETATION);

            int scp_value = 0;
            scp_record.SCPGetInteger(SCPDefs.TAGS.EXAMATTR_ONLINE, out scp_value);
            exam.Overall = (Enumeration.EXAM_OVERALL)scp_value;
            myLogger.Debug("END");
            return true;
        }

        /// <summary>
        /// Sets the exam type, fills the device, software, department, cart and filter fields from
        /// current settings, then saves through Update and returns Update's result. DepartmentId is
        /// set only when the exam's runtime type is exactly Exam, so subclasses keep their own
        /// value.
        /// </summary>
        public static bool New(Exam exam, List<Campione> bufSampleFiltered, bool saveAutoInterpretation, Enumeration.EXAM_TYPE type = Enumeration.EXAM_TYPE.ELETTROCARDIOGRAM)
        {
            myLogger.Trace("BEGIN");

            exam.Type = type;

            exam.AcquisitionModel = SettingsCore.AcquisitionDevice.Model;
            exam.AcquisitionSerialNumber = SettingsCore.AcquisitionDevice.SerialNumber;
            exam.CompanySoftware = SettingsCore.CompanySoftware;
            exam.SoftwareName = SettingsCore.SoftwareName;
            exam.VersionSoftware = SettingsCore.VersionSoftware;
            if (exam.GetType() == typeof(Exam))
            {
                exam.DepartmentId = SettingsCore.FirstDepartmentId();
            }
            exam.Cart = SettingsCore.Cart;
            exam.DepartmentHeader = SettingsCore.Department;
            exam.AcquisitionAC = SettingsCore.FilterAC;
            exam.FilterHP = SettingsCore.FilterHP;

            bool bRes = Update(exam, bufSampleFiltered, saveAutoInterpretation); //returnBool

            myLogger.Debug("END");

            return bRes;
        }

        /// <summary>
        /// Writes the exam into its SCP record and re-encodes exam.ScpBlob. A null blob starts a
        /// new record; an undecodable one returns false with nothing changed. Steps run in this
        /// order: tags, printout info, interpretation, overread data, then optional LP filtering of
        /// the stored leads and the FILTER_LP tag. The DoInterpretation result does not change the
        /// return value.
        /// </summary>
        public static bool Update(Exam exam, List<Campione> bufSampleFiltered, bool saveAutoInterpretation)
        {
            myLogger.Debug("BEGIN");

            SCP2000 scp_record = null;
            if (exam.ScpBlob == null)
            {
                scp_record = new SCP2000(SCPDefs.INIT_SESSION.MODE_ALL);
            }
            else
            {
                scp_record = Decode(exam.ScpBlob);
                if (scp_record == null)
                {
                    return false;
                }
            }

            // The record is disposed at the end, whether it was decoded or newly created.
            using (scp_record)
            {
                {   ///- object: ManagmentExam.companySoftware = SoftwareInformation.COMPANY_SOFTWARE
                    scp_record.SCPPutString(TAGS.COMPANY_SOFTWARE, exam.CompanySoftware);
                }
                {   ///- object: ManagmentExam.acquisitionModel = SoftwareInformation.ACQUISITION_DEVICE_MODEL
                    scp_record.SCPPutString(SCPDefs.TAGS.ACQUISITION_DEVICE_MODEL, exam.AcquisitionModel);
                }
                {   ///- object: ManagmentExam.acquisitionSerialNumber = SoftwareInformation.ACQUISITION_DEVICE_SERIAL_NUMBER
                    scp_record.SCPPutString(SCPDefs.TAGS.ACQUISITION_DEVICE_SERIAL_NUMBER, exam.AcquisitionSerialNumber);
                }
                {   ///- object: ManagmentExam.versionSoftware = SoftwareInformation.SOFTWARE_DETAILS
                    scp_record.SCPPutString(SCPDefs.TAGS.SOFTWARE_DETAILS, exam.SoftwareDetails);
                }
                {   ///- object: ManagmentExam.UniqueID = ACQUISTION_UNIT_CODE
                    // The unique ID comes from settings, not from the exam.
                    scp_record.SCPPutString(SCPDefs.TAGS.ACQUISTION_UNIT_CODE, SettingsCore.UniqueId);
                }   
                {   ///- object: ManagmentExam.acquisitionAC = FILTER_AC
                    // The AC enum is converted once and written to both FILTER_AC and
                    // REPORT_MAINS_FREQUENCY.
                    int iTemp = (int)SCP2000.ConvertToEnumAC((int)exam.AcquisitionAC);
                    scp_record.SCPPutInteger(TAGS.FILTER_AC, iTemp);
                    scp_record.SCPPutInteger(TAGS.REPORT_MAINS_FREQUENCY, iTemp);
                }
                {   ///- object: ManagmentExam.cart = LOCATION_CODE
                    scp_record.SCPPutInteger(TAGS.LOCATION_CODE, exam.Cart);
                }
                {   ///- object: ManagmentExam.departmentId = DEPARTMENT_CODE
                    scp_record.SCPPutInteger(TAGS.DEPARTMENT_CODE, exam.DepartmentId);
                }
                {   ///- object: ManagmentExam.departmentHeader = DEPARTMENT_STRING
                    scp_record.SCPPutString(TAGS.DEPARTMENT_STRING, exam.DepartmentHeader);
                }
                {   ///patientId
                    scp_record.SCPPutString(TAGS.ID, exam.PatientId);
                }
                {   ///firstName
                    scp_record.SCPPutString(TAGS.FIRSTNAME, exam.Firstname);
                }
                {   ///lastName
                    scp_record.SCPPutString(TAGS.LASTNAME, exam.Lastname);
                }
                {   ///DemographicLeftPanel.patientGender = GENDER
                    scp_record.SCPPutInteger(TAGS.GENDER, (int)exam.Gender);
                }
                {   ///DemographicLeftPanel.patientDOB = BIRTHDATE
                    scp_record.SCPPutDateTime(TAGS.BIRTHDATE, exam.BirthDate);
                }
                {
                    scp_record.SCPPutInteger(TAGS.DOB_DATE_PATTERN, (int)exam.DobDatePattern);
                }
                {   ///AGE
                    // Age is always written with its unit, unlike weight and height below.
                    scp_record.SCPPutInteger(TAGS.AGE, exam.Age, (int)exam.AgeUnit);
                }
                {   ///RACE
                    scp_record.SCPPutInteger(TAGS.RACE, (int)exam.Race);
                }
                {   ///weight
                    // Nullable values are written only when set, so a null leaves any value
                    // already in a decoded record untouched. Blood pressure needs both parts.
                    if (exam.Weight != null)
                    {
                        scp_record.SCPPutInteger(TAGS.WEIGHT, (int)exam.Weight, (int)exam.WeightUM);
                    }
                }
                {   ///height
                    if (exam.Height != null)
                    {
                        scp_record.SCPPutInteger(TAGS.HEIGHT, (int)exam.Height, (int)exam.HeightUM);
                    }
                }
                {   ///DemographicLeftPanel.diastolic = TAGS.BLOOD_PRESSURE
                    if (exam.Systolic != null && exam.Distolic != null)
                    {
                        scp_record.SCPPutInteger(TAGS.BLOOD_PRESSURE, (int)exam.Systolic, (int)exam.Distolic);
                    }
                }
                {   ///exam.DrugTherapy = DRUG_THERAPY.value
                    scp_record.SCPPutString(TAGS.DRUG_THERAPY, exam.DrugTherapy);
                }
                {   ///exam.Note = COMMENT.value
                    scp_record.SCPPutString(TAGS.COMMENT, exam.Note);
                }
                {   ///exam.Technician = TECHNICIAN_CODE.value
                    scp_record.SCPPutString(TAGS.TECHNICIAN_CODE, exam.Technician);
                }
                {   ///exam.SPO2 = SPO2.value
                    if (exam.SPO2 != null)
                    {
                        scp_record.SCPPutInteger(TAGS.SPO2, (int)exam.SPO2);
                    }
                }
                {   ///exam.INDICATION = INDICATION.value
                    scp_record.SCPPutString(TAGS.INDICATION, exam.Indication);
                }
                {   ///exam.Mail = EMAIL.value
                    scp_record.SCPPutString(TAGS.EMAIL, exam.Mail);
                }
                {   ///exam.Address = ADDRESS.value
                    scp_record.SCPPutString(TAGS.RESIDENCE, exam.Address);
                }
                {   ///exam.ACCESSION_NUMBER = ACCESSION_NUMBER.value
                    scp_record.SCPPutString(SCPDefs.TAGS.ACCESSION_NUMBER, exam.AccessionNumber);
                }
                {   ///exam.Mobile = PHONE.value
                    scp_record.SCPPutString(TAGS.PHONE, exam.Mobile);
                }
                {   ///exam.timeOfAcquisition = EXAMHDATE
                    scp_record.SCPPutDateTime(TAGS.EXAMHDATE, exam.TimeOfAcquisition);
                }
                {   ///exam.Stat = PATIENT_STAT.value
                    scp_record.SCPPutInteger(TAGS.PATIENT_STAT, (int)exam.Stat);
                }
                {   ///exam.FilterHP = FILTER_HP.value
                    scp_record.SCPPutInteger(TAGS.FILTER_HP, (int)exam.FilterHP);
                }
                {
                    /// Ecco la nuova assegnazione del tutto diretta. prima Write server modifica 
                    // l'originale. Printoutinfo è SEMPRE quello di Provenienza Aperta dalla lista o da 
                    // portare con se per la presentazione il filtro è la stessa del display e la rapportreport 
                    // ora come ora non stampata, vedi exam edit vedi generatepdf.
                    // Poi il master li gestirà allo stesso modo
                    // DA NON DIMENTICARE BEACUSE HERE!!! YOU WOULD AUTOMATICALLY THEN ALWAYS  GENERATE PDF IN LP25 (as defined in the Exam edit window!) AND NOT CONSIDERING THE FILTER IN SETTINGS
                    exam.PrintOutInfo.SetLPFilt(Utilities.ConvertFromSCPMFG(SettingsCore.FilterMuscolar), exam.PrintOutInfo.LPFlt_Type);
                }
                {
                    // The LP setting above is written for every status. Gain, layout, rhythm
                    // leads, lead order and speed are kept only for confirmed exams, taken from
                    // the current SettingsCore and LeadFacility; for any other status they are
                    // cleared.
                    if (exam.Confirmed == Enumeration.EXAM_STATUS.CONFIRMED)
                    {
                        myLogger.Info("Save PrintOut information for CONFIRMED");
                        exam.PrintOutInfo.SetGain((short)SettingsCore.Gain);
                        exam.PrintOutInfo.SetLayout(Utilities.ConvertFromSCPMFG(SettingsCore.View),
                            Enumeration.LeadFacility.Instance.RhythmLeads[0],
                            Enumeration.LeadFacility.Instance.RhythmLeads[1],
                            Enumeration.LeadFacility.Instance.RhythmLeads[2]);
                        // Written as true when LeadFacility is not Cabrera, which GetCampiones
                        // maps back to NORMAL.
                        exam.PrintOutInfo.SetLeadOrder(!Enumeration.LeadFacility.Instance.IsCabrera);
                        exam.PrintOutInfo.SetSpeed((short)SettingsCore.Rate);
                    }
                    else
                    {
                        myLogger.Info("Reset PrintOut information for UNCONFIRMED");
                        exam.PrintOutInfo.SetGain(null);
                        exam.PrintOutInfo.SetLayout(null, null, null, null);
                        exam.PrintOutInfo.SetLeadOrder(null);
                        exam.PrintOutInfo.SetSpeed(null);
                    }
                    // The printout is stored in the record and read back, so exam.PrintOutInfo
                    // reflects what the record holds after the write.
                    scp_record.SetSCPPrintoutInfo(exam.PrintOutInfo);
                    exam.PrintOutInfo = scp_record.SCPPrintoutInfo;
                }

                bool isFiltered = false;
                int intScpValue = 0;
                int filterMuscolar = 0;
                float HPFreq = 0.0F;
                int intLPFreq = 0;
                int filter = 0;
                bool filter_HP = false;
                // The second value of FILTER_LP is the artifact bit written by an earlier Update,
                // and isFiltered comes from it. A 1 means the stored leads were already
                // LP-filtered.
                scp_record.SCPGetInteger(SCPDefs.TAGS.FILTER_LP, out filterMuscolar, out intScpValue);
                scp_record.SCPGetFilterInfo(out HPFreq, out intLPFreq, out filter, out filter_HP);
                isFiltered = Convert.ToBoolean(intScpValue);

                {
                    // isFiltered is passed as skipInterpretation, so an exam whose stored leads
                    // are already filtered is not analysed again. A manual conclusion is still
                    // written in that case.
                    DoInterpretation(exam, scp_record, bufSampleFiltered, saveAutoInterpretation, isFiltered);
                }
    
                /////  exam.Confirmed WILL BE SET HERE!
                {   ///scp_record.SCPPutDateTime(TAGS.OVERREAD_TIME, exam.ConfirmDate);
                    // ConfirmDate is written only when set; a null leaves any earlier overread
                    // time in a decoded record.
                    DateTime? overreaderTime = exam.ConfirmDate;
                    if (overreaderTime != null)
                    {
                        scp_record.SCPPutDateTime(TAGS.OVERREAD_TIME, exam.ConfirmDate);
                    }
                }
                {   ///scp_record.SCPPutString(TAGS.OVERREADER, exam.Physician);
                    scp_record.SCPPutString(TAGS.OVERREADER, exam.Physician);
                }
                {   ///scp_record.SCPPutInteger(TAGS.CONFIRM, (int)exam.Confirmed);
                    scp_record.SCPPutInteger(TAGS.CONFIRM, (int)exam.Confirmed);
                }
                { //ManagmentExam.overall
                    scp_record.SCPPutInteger(SCPDefs.TAGS.EXAMATTR_ONLINE, (int)exam.Overall);
                }

                // The exam counts as filtered if the global SCPLpFilter setting is on or the
                // record already says so.
                bool filteredExam = SettingsCore.SCPLpFilter;
                if (isFiltered)
                {
                    filteredExam = true;
                }
                bool smoothingFilter = exam.PrintOutInfo.LPFlt_Type != 0;
                // Decides, from the filtered flag, the current muscle filter and
                // exam.SampleResolution, which frequency goes into FILTER_LP and whether the leads
                // need LP filtering. The second value becomes exam.Artifact.
                Tuple<int, bool> filterResult = GetBandwithArtifact(filteredExam, SettingsCore.FilterMuscolar, exam.SampleResolution);
                exam.Artifact = filterResult.Item2;

                // Stored leads are filtered only when filtering is called for and the record is
                // not already marked as filtered. The rhythm set is filtered in place; the average
                // set is filtered only if it has samples. Both are then written back.
                if (exam.Artifact && !isFiltered)
                {
                    SCP2000.LeadSet rhythmLeadSet = scp_record.SCPFetchRhythmLeadsSet();
                    SCP2000.LeadSet averageLeadSet = scp_record.SCPFetchAVGLeadsSet();
                    FilterLpLeadSet(rhythmLeadSet, SettingsCore.FilterMuscolar, smoothingFilter);
                    if (averageLeadSet.SamplesCount == 0)
                    {
                        myLogger.Warn("No AVG data");
                    }
                    else
                    {
                        FilterLpLeadSet(averageLeadSet, SettingsCore.FilterMuscolar, smoothingFilter);
                    }
                    // Both sets are written back, including an average set with no samples.
                    scp_record.SCPPutECG(rhythmLeadSet, averageLeadSet);
                    // exam.FilterMuscolar changes only on the path where the leads were actually
                    // filtered.
                    exam.FilterMuscolar = SettingsCore.FilterMuscolar;
                    isFiltered = true;
                    myLogger.Debug("Putted in SCP filtered data");
                }
                // The artifact bit written here is what the next Update reads as isFiltered. When
                // it is 1, that later save skips both analysis and re-filtering.
                scp_record.SCPPutInteger(TAGS.FILTER_LP, filterResult.Item1, exam.Artifact == true ? 1 : 0);
                exam.ScpBlob = scp_record.SCPEncode();
                // An empty encoding is only logged. The empty blob is still stored and true is
                // returned.
                if (exam.ScpBlob.Length == 0)
                {
                    myLogger.Error("ScpBlob is empty for exam:" + exam.Id);
                }
            }
            myLogger.Debug("END");
            return true;
        }

        /// <summary>
        /// Picks the LP frequency to store and whether filtering applies. At resolution 1000, OFF
        /// or an unfiltered exam gives (300, false); otherwise (the enum's value, true). At any
        /// other resolution, a filtered exam with FREQ_25 or FREQ_40 gives (that value, true);
        /// anything else gives (FREQ_150's value, false). For example, at 500 samples per second
        /// with filtering on and FREQ_25, the result is FREQ_25's value and true; with filtering
        /// off it is FREQ_150's value and false.
        /// </summary>
        private static Tuple<int, bool> GetBandwithArtifact(Boolean filteredExam, Enumeration.LPFreq lpFilter, int sampleResolution)
        {
            int lpFilterFreq = 150;
            bool filterArtifact = false;
            if (sampleResolution == 1000)
            {
                if (lpFilter == Enumeration.LPFreq.OFF || !filteredExam)
                {
                    lpFilterFreq = 300;
                    filterArtifact = false; //no necessary because filteredExam must be true to have OFF
                }
                else
                {
                    lpFilterFreq = (int)lpFilter;
                    filterArtifact = true;
                }
            }
            else
            {
                if (filteredExam && (lpFilter == Enumeration.LPFreq.FREQ_25 || lpFilter == Enumeration.LPFreq.FREQ_40))
                {
                    lpFilterFreq = (int)lpFilter;
                    filterArtifact = true;
                }
                else
                {
                    lpFilterFreq = (int)Enumeration.LPFreq.FREQ_150;
                    filterArtifact = false;
                }
            }
            return new Tuple<int, bool>(lpFilterFreq, filterArtifact);
        }

        /// <summary>
        /// Returns an empty FiductialPoints for a missing, one-byte or undecodable blob, and
        /// otherwise whatever the record reports.
        /// </summary>
        public static SCP2000.FiductialPoints GetFiducialPoints(Exam exam)
        {
            myLogger.Debug("BEGIN");
            SCP2000.FiductialPoints fiducialPoint = new SCP2000.FiductialPoints();
            if (exam.ScpBlob == null || exam.ScpBlob.Length <= 1)
            {
                myLogger.Error("exam.ScpBlob==null");
                return fiducialPoint;
            }

            using (SCP2000 scp_record = Decode(exam.ScpBlob))
            {
                if (scp_record == null)
                {
                    return fiducialPoint;
                }
                fiducialPoint = scp_record.GetFiducialPoints();
            }
            return fiducialPoint;
        }

        /// <summary>
        /// Copies the QUERY_ORDER, ACCESSION_NUMBER_2_HIS and ACCESSION_NUMBER tags from one exam's
        /// record into another's and re-encodes the target blob. If either blob does not decode,
        /// the target is left unchanged. Values are copied exactly as read.
        /// </summary>
        public static void CopyManagment(Exam from, Exam to)
        {
            myLogger.Debug("BEGIN");
            string tagOrderCTX = string.Empty;
            string tagAccessionNoHIS = string.Empty;
            string tagOrderAccessionNo = string.Empty;

            using (SCP2000 scp_record = Decode(from.ScpBlob))
            {
                if (scp_record == null)
                {
                    return;
                }

                tagOrderCTX = scp_record.SCPGetString(SCPDefs.TAGS.QUERY_ORDER);
                tagAccessionNoHIS = scp_record.SCPGetString(SCPDefs.TAGS.ACCESSION_NUMBER_2_HIS);
                tagOrderAccessionNo = scp_record.SCPGetString(SCPDefs.TAGS.ACCESSION_NUMBER);
            }
            // The source record is already disposed by this point; only the three strings carry
            // over.
            using (SCP2000 scp_record = Decode(to.ScpBlob))
            {
                if (scp_record == null)
                {
                    return;
                }

                scp_record.SCPPutString(SCPDefs.TAGS.QUERY_ORDER, tagOrderCTX);
                scp_record.SCPPutString(SCPDefs.TAGS.ACCESSION_NUMBER_2_HIS, tagAccessionNoHIS);
                scp_record.SCPPutString(SCPDefs.TAGS.ACCESSION_NUMBER, tagOrderAccessionNo);
                // The target's blob is replaced by the new encoding, which keeps all its other
                // tags as decoded.
                to.ScpBlob = scp_record.SCPEncode();
            }
        }
    }
}
