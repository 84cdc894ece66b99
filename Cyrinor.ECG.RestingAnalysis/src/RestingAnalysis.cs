using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace Cyrinor.ECG
{
    public static class RestingAnalysis
    {
        // This enum MUST stay aligned with RASC constant defined in RaGlw.h
        public enum RALanguage
        {
            EN = 1,
            IT,
            DE,
            FR,
            ES,
            PT,
            CZ,
            TR,
            RU,
            PL,
            RO,
            SR,
            HU,
            HR,
            NL,
            PT_BR,
            SQ,
            KA
        };

        const string DLLNAME = "RaGlw";

#if !NET48
        //DLL search path can't include x86 or x64
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern bool SetDllDirectory(string path);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern IntPtr AddDllDirectory(string path);
        [DllImport("kernel32.dll")]
        public static extern UInt32 GetLastError();
#endif

        static RestingAnalysis()
        {

#if !NET48
#pragma warning disable CA1416
            string arch = string.Empty;
            if ((4 == IntPtr.Size) && RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) arch = "x86";
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) arch = "x64";

            if (arch != string.Empty)
            {
                string current_folder = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
                current_folder = new Uri(current_folder).LocalPath;
                current_folder = System.IO.Path.Combine(current_folder, arch);
                if (false == SetDllDirectory(current_folder))
                {
                    uint error = GetLastError();
                    throw new ApplicationException(string.Format("SetDllDirectory failed={0};err={1}", current_folder, error.ToString()));
                }
            }

#pragma warning restore CA1416
#endif
        }

        [DllImport(DLLNAME, EntryPoint = "RAInitAnalysisInput")]
        static extern void RAInitAnalysisInput([In, Out] AnalysisInput ai);

        [DllImport(DLLNAME, EntryPoint = "RADecodeInterpMsg", CallingConvention = CallingConvention.StdCall)]
        static extern void _RADecodeInterpMsg(
            [Out, MarshalAs(UnmanagedType.LPWStr)]
            StringBuilder szMsg,
            int nLen,
            int nLanguage,
            int bUseShortDict,
            [In]byte[] intvector, int size);

        /// <summary>
        /// provide the interpretation concatenation vector
        /// </summary>
        /// <returns>text of the ECG interpretation</returns>
        static public string RADecodeInterpMsg(
            RestingAnalysis.RALanguage nLanguage,
            bool useShortDict,
            byte[] intvector)
        {
            StringBuilder ret = new StringBuilder(4096);


            _RADecodeInterpMsg(ret, ret.Capacity, (int)nLanguage, useShortDict ? 1 : 0, intvector, intvector.Length);

            return ret.ToString();
        }

        [DllImport(DLLNAME, EntryPoint = "RASCPAnalysis", CallingConvention = CallingConvention.StdCall)]
        static extern int RASCPAnalysisRAW(
            SCPRecordHandle hscp,
            [In] RASamplesInputRAW samples,
            [MarshalAs(UnmanagedType.I4)] RestingAnalysis.RALanguage nLanguage,
            [In] AnalysisInput incriteria
            );

        static public void RASCPAnalysis(SCP2000 scp, RASamplesInput samples, RestingAnalysis.RALanguage nLanguage, AnalysisInput incriteria)
        {
            using (RASamplesInputRAW rawsamples = new RASamplesInputRAW(samples))
            {
                if (0 == RASCPAnalysisRAW(scp.RawRecordHandle, rawsamples, nLanguage, incriteria))
                {
                    throw new InvalidOperationException("RASCPAnalysis failure");
                }
            }
        }

        [DllImport(DLLNAME, EntryPoint = "RASCPArrhythmiaDetection", CallingConvention = CallingConvention.StdCall)]
        static extern int RASCPArrhythmiaDetectionRAW(
            SCPRecordHandle hscp,
            [In] RASamplesInputRAW samples,
            [MarshalAs(UnmanagedType.I4)] RestingAnalysis.RALanguage nLanguage,
            [In] AnalysisInput incriteria
            );

        static public bool RASCPArrhythmiaDetection(SCP2000 scp, RASamplesInput samples, RestingAnalysis.RALanguage nLanguage, AnalysisInput incriteria)
        {
            using (RASamplesInputRAW rawsamples = new RASamplesInputRAW(samples))
            {
                return (RASCPArrhythmiaDetectionRAW(scp.RawRecordHandle, rawsamples, nLanguage, incriteria) > 0);
            }
        }

        [DllImport(DLLNAME, EntryPoint = "RASCPLeadReversalDetection", CallingConvention = CallingConvention.StdCall)]
        static extern int RASCPLeadReversalDetectionRAW(
            [In] RASamplesInputRAW samples
            );

        public static bool RASCPLeadReversalDetection(RASamplesInput samples)
        {
            using (RASamplesInputRAW rawsamples = new RASamplesInputRAW(samples))
            {
                return RASCPLeadReversalDetectionRAW(rawsamples) > 0;
            }
        }

        [DllImport(DLLNAME, EntryPoint = "RASetAnalysisInputRace", CallingConvention = CallingConvention.StdCall)]
        static extern void RASetAnalysisInputRace([In, Out] AnalysisInput ai, [MarshalAs(UnmanagedType.I4)] SCPDefs.RACE scp_race_code);

        [DllImport(DLLNAME, EntryPoint = "RASetAnalysisInputGender", CallingConvention = CallingConvention.StdCall)]
        static extern void RASetAnalysisInputGender([In, Out] AnalysisInput ai, [MarshalAs(UnmanagedType.I4)] SCPDefs.SEX scp_gender_code);

        [DllImport(DLLNAME, EntryPoint = "RASetAnalysisInputAge", CallingConvention = CallingConvention.StdCall)]
        static extern void RASetAnalysisInputAge([In, Out] AnalysisInput ai, int age_value, [MarshalAs(UnmanagedType.I4)] SCPDefs.AGE_TYPE scp_ageunit);


        /// <summary>
        /// RaGlw RestingAnalysis Input Parameters
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public class AnalysisInput
        {
            public byte _griSex;    ///< gender information
            public byte _griRace;    ///< race information
            private int _omitAnalysis;    ///< boolean if ==1 then omit the resting ECG analysis        // CAVEAT: BOOLEAN TREATED AS INT FOR MARSHALLING REASONS DUE TO COMPILERS/INLINING/OPTIMIZED(ETC) DIFFERENCES
            private int _shortInterpretation;    ///< boolean if ==1 then provide a short version of the ECG interpretation, else <long>      // CAVEAT: BOOLEAN TREATED AS INT FOR MARSHALLING REASONS DUE TO COMPILERS/INLINING/OPTIMIZED(ETC) DIFFERENCES
            public short _bradyLimit;  ///< below this HR value severe bradycardia arrythmia is reported
            public short _tachyLimit;  ///< above this HR value severe takycardia arrythmia is reported
            public int _griMed1;    ///< reason for test SCP information primary code ID
            public int _griMed2;    ///< reason for test SCP information secondary code ID
            public int _griHst1;    ///< medical history SCP information primary code ID
            public int _griHst2;    ///< medical history SCP information secondary code ID
            public int _ageDays;    ///< age of the test subject IN DAYS
            private int _store500Hz;    ///< calibration DB extended file, boolean if ==1, save the samples at the original resolution if available >1kHz, or 500Hz
            [MarshalAs(UnmanagedType.LPStr)]
            public string _dumpFN;    ///< file name to write the extended calibration DB file to

            public bool omitAnalysis
            {
                get => _omitAnalysis != 0;
                set => _omitAnalysis = value ? 1 : 0;
            }
            public bool shortInterpretation
            {
                get => _shortInterpretation != 0;
                set => _shortInterpretation = value ? 1 : 0;
            }
            public bool store500Hz
            {
                get => _store500Hz != 0;
                set => _store500Hz = value ? 1 : 0;
            }

            public AnalysisInput()
            {
                RestingAnalysis.RAInitAnalysisInput(this);
            }

            /// <summary>
            /// Set the gender information expressed as SCP altered ID Gender codes
            /// </summary>
            /// <param name="scp_gender_code">Use SCP_ADAC_MALE, SCP_ADAC_FEMALE, SCP_ADAC_FETUS_MALE, SCP_ADAC_FETUS_MALE_MULTIPLE, SCP_ADAC_FETUS_FEMALE, SCP_ADAC_FETUS_FEMALE_MULTIPLE in SCP.dll. </param>
            public void SetGender(SCPDefs.SEX scp_gender_code) => RestingAnalysis.RASetAnalysisInputGender(this, scp_gender_code);

            /// <summary>
            /// Set the race information expressed as SCP altered ID Race codes
            /// </summary>
            /// <param name="scp_race_code">Use SCP_RACE_NOT_INLCUDED, SCP_RACE_CAUCASIAN, SCP_RACE_BLACK, SCP_RACE_ORIENTAL in SCP.dll. </param>
            public void SetRace(SCPDefs.RACE scp_race_code) => RestingAnalysis.RASetAnalysisInputRace(this, scp_race_code);

            /// <summary>
            /// Set the age information expressed as SCP altered ID Age codes
            /// </summary>
            /// <param name="age"> The value of the age and its unit (SCP_AGE_UNDEFINED,SCP_AGE_YEARS,SCP_AGE_WEEKS,SCP_AGE_DAYS,SCP_AGE_HOURS in SCP.dll). </param>
            public void SetAge(SCP2000.Age age) => RestingAnalysis.RASetAnalysisInputAge(this, age.value, age.type);

        }

        public class RASpikeDef
        {
            /// <summary>
            /// The fiducial time (ms) of the pacemaker spike, measured in the input ECG as the spike previous to the gapping artifact
            /// </summary>
            public readonly ushort Fiducial_ms;

            /// <summary>
            /// OPTIONAL value (else negative). For Biphasic spikes only, the estimated time (ms) in the input ECG elapsed from the spike fiducial time to the beginning of the first phase
            /// </summary>
            public readonly sbyte Onset_ms;

            /// <summary>
            /// OPTIONAL value (else negative). For Biphasic spikes only, the estimated time (ms) in the input ECG elapsed from the spike fiducial time to the end of the second phase 
            /// </summary>
            public readonly sbyte Offset_ms;

            public RASpikeDef(ushort fid)
            {
                this.Fiducial_ms = fid;
                this.Onset_ms = Offset_ms = -1;
            }

            public RASpikeDef(ushort fid, sbyte onset, sbyte offset) : this(fid)
            {
                this.Onset_ms = onset;
                this.Offset_ms = offset;
            }
        }

        public struct RASpikesList
        {
            public readonly RASpikeDef[] SpikesList;
            public int SpikesCount => SpikesList == null ? 0 : SpikesList.Length;

            /// <param name="fiducials_ms">Fiducial time (ms) of each pacemaker Spike, SpikesCount elements.</param>
            public RASpikesList(ushort[] fiducials_ms)
            {
                if (null == fiducials_ms) throw new ArgumentNullException("fiducials_ms");
                SpikesList = new RASpikeDef[fiducials_ms.Length];
                for (int i = 0; i < fiducials_ms.Length; i++)
                {
                    SpikesList[i] = new RASpikeDef(fiducials_ms[i]);
                }
            }

            /// <param name="fiducials_ms">Fiducial time (ms) of each pacemaker Spike, SpikesCount elements.</param>
            /// <param name="onsets">For Biphasic Spikes, the onset time (ms), smaller than 127. SpikesCount elements.</param>
            /// <param name="offsets">For Biphasic Spikes, the offset time (ms), smaller than 127. SpikesCount elements.</param>
            public RASpikesList(ushort[] fiducials_ms, byte[] onsets, byte[] offsets)
            {
                if (null == fiducials_ms) throw new ArgumentNullException("fiducials_ms");
                if (null == onsets) throw new ArgumentNullException("onsets");
                if (null == offsets) throw new ArgumentNullException("offsets");
                if (fiducials_ms.Length != onsets.Length) throw new ArgumentException("fiducials_ms.Length must be equal to onsets.Length");
                if (fiducials_ms.Length != offsets.Length) throw new ArgumentException("fiducials_ms.Length must be equal to offsets.Length");

                SpikesList = new RASpikeDef[fiducials_ms.Length];
                int last = -1;
                for (int i = 0; i < fiducials_ms.Length; i++)
                {
                    if (127 <= onsets[i]) throw new ArgumentOutOfRangeException("onsets", string.Format("Supplied element {0} value {1} must be smaller than {2}", i, onsets[i], sbyte.MaxValue));
                    if (127 <= offsets[i]) throw new ArgumentOutOfRangeException("offsets", string.Format("Supplied element {0} value {1} must be smaller than {2}", i, offsets[i], sbyte.MaxValue));
                    if (fiducials_ms[i] <= last) throw new ArgumentOutOfRangeException("fiducials_ms", string.Format("Supplied element {0} value {1}ms is out of order (shorter than previous element {2}ms", i, fiducials_ms[i], last));
                    SpikesList[i] = new RASpikeDef(fiducials_ms[i], (sbyte)onsets[i], (sbyte)offsets[i]);
                    last = fiducials_ms[i];
                }
            }
        }

        /// <summary>
        /// Professional interface 
        /// </summary>
        public class RASamplesInput
        {
            private int _nsamples = 0;
            private LeadData[] _leads = null;
            private SCPDefs.LEAD[] _extraLeadID = null;

            private RASpikesList _spikes;

            public int NLeads => Leads.Length;
            public int NSamples => _nsamples;
            /// <summary>
            /// A vector of leads having length NLeads
            /// </summary>
            public LeadData[] Leads => _leads;

            /// <summary>
            /// ONLY if leads count is 15, exactly three 15 leads (field), SCPDefs.LEAD, In the supplied channel order: an ORDERED array of three SCP Lead ID s, NOT IANASCP12 nor COMPATIBLE SCP Lead ID, which together with the other 12 specify the correct position in the input ECG of the three extra leads
            /// otherwise ignored
            /// </summary>
            public System.Collections.ObjectModel.ReadOnlyCollection<SCPDefs.LEAD> ExtraLeadID => Array.AsReadOnly(_extraLeadID);
            private static void check_valid_extralead(SCPDefs.LEAD e, string param)
            {
                if (e == 0)
                {
                    throw new ArgumentException("Extra lead cannot be unspecified", param);
                }
            }
            public void SetExtraLeadID(SCPDefs.LEAD e1, SCPDefs.LEAD e2, SCPDefs.LEAD e3)
            {
                if (e1 == e2 || e2 == e3 || e1 == e3)
                {
                    throw new ArgumentException("e1/e2/e3 arguments must be unique");
                }
                // it is required to specify a valid value
                check_valid_extralead(e1, nameof(e1));
                check_valid_extralead(e2, nameof(e2));
                check_valid_extralead(e3, nameof(e3));

                this._extraLeadID[0] = e1;
                this._extraLeadID[1] = e2;
                this._extraLeadID[2] = e3;
            }

            /// <summary>
            /// A RASpikeList
            /// </summary>
            public RASpikesList SpikeList => this._spikes;

            /// <summary>
            /// Boolean, OPTIONAL, if SpikesCount==0 MUST BE false, OTHERWISE, if true:
            /// 1. No Quality Assessment, assume signal of worst quality (SNR 0dB)
            /// 2. Provide a Quality indication of 4.2 (FAIR), which is the cut-off EN80601-2-25 for Interpretation.
            /// </summary>
            public bool QAOverride { get; set; }

            /// <summary>
            /// supported only by the cardiocode DLL
            /// </summary>
            public bool UseV4R { get; set; }

            void Initialize(int nleads, int nsamples, RASpikesList spikeList)
            {
                if (nleads < 12) throw new ArgumentOutOfRangeException("nleads", "At least 12 leads must be supplied");
                switch (nsamples)
                {
                    case 5000: // 500s/s
                    case 10000: //1000s/s
                        this._nsamples = nsamples;
                        this._leads = new LeadData[nleads];
                        this._extraLeadID = new SCPDefs.LEAD[3];
                        this._spikes = spikeList;
                        this.UseV4R = false;
                        this.QAOverride = false;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("nsamples", "always supply 10 seconds for each lead: 5000 samples (implies 500 s/s) or 10000 samples (implies 1000 s/s) ");
                }
            }

            public RASamplesInput(int nleads, int nsamples)
            {
                Initialize(nleads, nsamples, new RASpikesList());
            }

            public RASamplesInput(int nleads, int nsamples, RASpikesList spikeList)
            {
                Initialize(nleads, nsamples, spikeList);
            }


            public struct LeadData
            {
                public Int16[] Samples;
            }
        }

        /// <summary>
        /// MANAGED RaGlw RASamplesInput MARSHALLING CLASS, has internal references so use a USINg block.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        private class RASamplesInputRAW : IDisposable
        {
            public const int MAX_LEADS = 15;            // NOTE: important to keep synched with HEADER file RaGlw.h 
            public const int MAX_SPIKES = 50;           // NOTE: important to keep synched with HEADER file RaGlw.h

            int NLeads;
            int NSamples;
            int QAOverride; // boolean
            int useV4R; // boolean

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_LEADS)]
            IntPtr[] Leads;

            [DllImport(DLLNAME, EntryPoint = "RASAMPLES_INIT")]
            static extern void RASAMPLES_INIT([In, Out] RASamplesInputRAW ra);

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            Int16[] ExtraLeadID;

            int NSpikes;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_SPIKES)]
            UInt16[] SpikeList_ms;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_SPIKES)]
            sbyte[] Onsets_ms;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_SPIKES)]
            sbyte[] Offsets_ms;

            private static bool check_extralead(SCPDefs.LEAD e, bool usev4r)
            {
                // pure limb leads are never admitted as fourth, fifth and sixth lead
                if (e == SCPDefs.LEAD.I
                    || e == SCPDefs.LEAD.II

                    || e == SCPDefs.LEAD.AVR
                    || e == SCPDefs.LEAD.AVL
                    || e == SCPDefs.LEAD.AVF
                    || e == SCPDefs.LEAD.S3_INV)
                    return false;

                // IA/IANASCP are never admitted as fourth, fifth and sixth lead
                if (e == SCPDefs.LEAD.IA ||
                    e == SCPDefs.LEAD.IANASCP ||
                    e == SCPDefs.LEAD.DB ||
                    e == SCPDefs.LEAD.MaineI
                    || e == SCPDefs.LEAD.MaineII)
                    return false;


                if (usev4r) // standard chest leads defined by cardiocode and v4r are admitted
                {
                    if (e == SCPDefs.LEAD.V7)
                        return false;
                }
                else // use only standard chest leads defined by cardiocode
                {
                    if (e == SCPDefs.LEAD.V4R)
                        return false;
                }

                return true;
            }

            private static void validate_input(RASamplesInput ra)
            {
                if (RASamplesInputRAW.MAX_LEADS < ra.NLeads) throw new ArgumentOutOfRangeException("ra.NLeads", "Too many leads");
                if (ra.NLeads != 12 && ra.NLeads != RASamplesInputRAW.MAX_LEADS) throw new ArgumentOutOfRangeException("ra.NLeads", "Must supply 12 or 15 leads");
                if (RASamplesInputRAW.MAX_SPIKES < ra.SpikeList.SpikesCount) throw new ArgumentOutOfRangeException("ra.SpikeList", "Too many spikes max " + RASamplesInputRAW.MAX_SPIKES.ToString());

                for (int i = 0; i < ra.NLeads; i++)
                {
                    if (ra.Leads[i].Samples != null && ra.Leads[i].Samples.Length != 0)
                        if (ra.Leads[i].Samples.Length != ra.NSamples)
                            throw new ArgumentOutOfRangeException(string.Format("ra.Leads[{0}].Samples", i), "Number of elements in the array does not match the number of samples");
                }

                if (ra.Leads[0].Samples == null || ra.Leads[0].Samples.Length == 0)
                    throw new ArgumentException("Lead I samples array must be supplied", "ra.Leads[0].Samples");
                if (ra.Leads[1].Samples == null || ra.Leads[1].Samples.Length == 0)
                    throw new ArgumentException("Lead II samples array must be supplied", "ra.Leads[1].Samples");

                for (int i = 6; i < ra.NLeads; i++)
                {
                    if (ra.Leads[i].Samples == null || ra.Leads[i].Samples.Length == 0)
                    {
                        string param = string.Format("ra.Leads[{0}].Samples", i);
                        throw new ArgumentException("Chest leads samples array must be supplied", param);
                    }
                }

                if (ra.NLeads == RASamplesInputRAW.MAX_LEADS)
                {
                    if (ra.ExtraLeadID[0] == 0 || ra.ExtraLeadID[1] == 0 || ra.ExtraLeadID[2] == 0)
                    {
                        throw new ArgumentException("ExtraLeadID must contains valid lead ID", "ra.ExtraLeadID");
                    }
                    if (false == RASamplesInputRAW.check_extralead(ra.ExtraLeadID[0], ra.UseV4R))
                        throw new ArgumentException("standard Lead ID supplied in ra.ExtraLeadID[0]", ra.ExtraLeadID[0].ToString());
                    if (false == RASamplesInputRAW.check_extralead(ra.ExtraLeadID[1], ra.UseV4R))
                        throw new ArgumentException("standard Lead ID supplied in ra.ExtraLeadID[1]", ra.ExtraLeadID[1].ToString());
                    if (false == RASamplesInputRAW.check_extralead(ra.ExtraLeadID[2], ra.UseV4R))
                        throw new ArgumentException("standard Lead ID supplied in ra.ExtraLeadID[2]", ra.ExtraLeadID[2].ToString());
                }
            }

            public RASamplesInputRAW(RestingAnalysis.RASamplesInput ra)
            {
                this.SpikeList_ms = new UInt16[RASamplesInputRAW.MAX_SPIKES];
                this.Onsets_ms = new sbyte[RASamplesInputRAW.MAX_SPIKES];
                this.Offsets_ms = new sbyte[RASamplesInputRAW.MAX_SPIKES];

                validate_input(ra);

                // initialize EVERYTHING to 0
                RASamplesInputRAW.RASAMPLES_INIT(this);

                // mandatory values from ra
                this.NLeads = ra.NLeads;
                this.NSamples = ra.NSamples;

                // defaulted values
                RestingAnalysis.RASpikesList spikes = ra.SpikeList;
                this.NSpikes = spikes.SpikesCount;

                //12L automatically uses IANASCP as extra channel, the 12 leads are already taken into account hereafter
                if (ra.NLeads == RASamplesInputRAW.MAX_LEADS)
                {
                    this.ExtraLeadID[0] = (Int16)ra.ExtraLeadID[0];
                    this.ExtraLeadID[1] = (Int16)ra.ExtraLeadID[1];
                    this.ExtraLeadID[2] = (Int16)ra.ExtraLeadID[2];
                }


                this.Leads = new IntPtr[RASamplesInputRAW.MAX_LEADS];
                for (int i = 0; i < ra.NLeads; i++)
                {
                    if (ra.Leads[i].Samples != null && ra.Leads[i].Samples.Length != 0)
                    {
                        int num_bytes = ra.NSamples * Marshal.SizeOf(ra.Leads[i].Samples[0]);
                        this.Leads[i] = Marshal.AllocHGlobal(num_bytes);
                        Marshal.Copy(ra.Leads[i].Samples, 0, this.Leads[i], ra.NSamples);
                    }
                }

                for (int i = 0; i < ra.SpikeList.SpikesCount; i++)
                {
                    this.SpikeList_ms[i] = ra.SpikeList.SpikesList[i].Fiducial_ms;
                    this.Onsets_ms[i] = ra.SpikeList.SpikesList[i].Onset_ms;
                    this.Offsets_ms[i] = ra.SpikeList.SpikesList[i].Offset_ms;
                }


                this.QAOverride = ra.QAOverride ? 1 : 0;
                this.useV4R = ra.UseV4R ? 1 : 0;
            }

            public void Dispose()
            {
                foreach (var p in this.Leads) Marshal.FreeHGlobal(p);
            }

        }

    }
}
