/*
 * Turns raw multichannel ECG packets from a shared queue into filtered samples, then feeds the
 * live trace, the overview progress bar, realtime print and heart rate, and runs periodic
 * lead-reverse and arrhythmia checks. Start runs the loop: each round it waits on
 * ma.waitHandleFilter, dequeues the queued RawSample items, reads their status flags, and runs the
 * high-pass, AC and low-pass filters. It then appends a Campione to the shared filtered list and
 * decimates that list into min/max display points. Most state is static, so every Filter instance
 * shares counters, notification latches and filter objects, and CreateFilter must have run before
 * Start. Start indexes the filtered list with count, so count has to match the list length;
 * appends raise both together and head trims lower both together.
 */
using Cyrinor.HDplus.Manager.Sample;
using Cyrinor.Localization;
using Cyrinor.ECG;
using NLog;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using LEAD = Cyrinor.ECG.SCPDefs.LEAD;

namespace Cyrinor
{
    [ObfuscationAttribute(Feature = "all", Exclude = true)]
    public class Filter
    {
        const string CLASS_NAME = "Filter";

        /// <summary>
        /// Display geometry is copied from the settings by ApplyDimensionAndTime on every loop
        /// round, so a change of display scale is picked up while Start is running.
        /// </summary>
        private static double _campioniPerPixel = 0;
        private static double _campioniPerPixelProgressBar = 0;
        private static double _campioniXmm = 0;
        private static double _campioniXmmProgressBar = 0;
        private static double _pixelXmm = 0;
        private static int _sampleTime = 0;
        private static int _rate = 0;
        /// <summary>
        /// The constructor replaces this default with the configured value, but Start compares
        /// count against SettingsCore.FilterSampleCutOff directly.
        /// </summary>
        private static int _filterSampleCutOff = 525;
        private static double _pixelXmmPrint = 0;

        /// <summary>
        /// These are the last filter selections applied to the filter objects. SetupFilter compares
        /// them with ma's current values and switches only the filters that differ.
        /// </summary>
        private static Enumeration.ACFreq _filterAC = 0;
        private static Enumeration.HPFreq _filterHP = 0;
        private static Enumeration.LPFreq _filterMuscolar = 0;

        /// <summary>
        /// This is the running horizontal position of the next sample, advanced once per sample at
        /// the end of the loop body. The pixel value is the millimetre value times _pixelXmm.
        /// </summary>
        private double _distanceMm;
        private double _distanceMmProgressBar;

        private double _distancePx;
        private double _distancePxProgressBar;

        /// <summary>
        /// count is the position inside the filtered list and is lowered when the list's head is
        /// cut. index keeps growing and numbers samples for bookmarks, the progress bar and print
        /// intervals.
        /// </summary>
        private static int count = 0;
        private static int index = 0;
        /// <summary>
        /// countGoodSample counts samples with every electrode attached and no lost packet. Any
        /// electrode fault drops it to zero.
        /// </summary>
        private static int countGoodSample = 0;
        private static int countBadSample = 0;

        /// <summary>
        /// Counts samples in which every lead bit is set. Start powers the device off when this
        /// reaches the configured number of minutes.
        /// </summary>
        private static int countTotalLeadFail = 0;

        /// <summary>
        /// countDecimation counts decimation steps. countDisplay counts the points waiting in the
        /// display queue.
        /// </summary>
        private static int countDecimation = 0;
        private static int countDisplay = 0;

        /// <summary>
        /// Set when the display decimation changes, so grouping pauses for a while before it
        /// resumes on the new step.
        /// </summary>
        private static bool isDecimationChanged = false;
        private bool stopReally;
        private bool isFilterSampleCutOff;
        /// <summary>
        /// Number of samples FilterCutHeadSample removes from the head of the filtered list. The
        /// constructor sets it to one minute of samples.
        /// </summary>
        private readonly int NUM_CUTTED_SAMPLE = 30000;

        /// <summary>
        /// Last electrode state reported by the device. It is ELECTRODE.OK when no electrode is
        /// detached.
        /// </summary>
        private static ELECTRODE electrodeFail = 0;
        /// <summary>
        /// Run length of consecutive samples whose Type is non-zero. Any sample with Type 0 resets
        /// it.
        /// </summary>
        private static int lostingNumPackets = 0;
        /// <summary>
        /// Per-lead amplitudes drawn for a detached lead while the lead-fail mask is off; they
        /// alternate with zero to form a square wave and are indexed by lead position.
        /// </summary>
        private static short[] leadQuadValue = new short[11] { 100, 250, 150, 150, 150, 150, 150, 150, 150, 150, 150 };

        /// <summary>
        /// One-shot latches: each stops its warning from being raised again on every sample until
        /// the condition behind it is cleared.
        /// </summary>
        private static bool isAlreadyNotify = false;
        private static bool isAlreadyNotifyBatteryLow = false;
        private static bool isAlreadyNotifyRev = false;
        private static bool isAlreadyNotifyHDButton = false;

        /// <summary>
        /// Last battery level seen, so the UI is updated only when the level changes.
        /// </summary>
        private static ushort batteryPercentage = 0;

        private static views.MainFormView ma;
        /// <summary>
        /// Raw input queue and filtered output list, both taken from ma in the constructor. The
        /// dequeue, range copies and head trim in this class lock the collection itself.
        /// </summary>
        private Queue<RawSample> _bufSampleRow;
        private List<Campione> _bufSampleFiltered;
        /// <summary>
        /// Low-pass filter created by CreateFilter and disposed at the end of Start. SetupFilter
        /// skips it while it is null.
        /// </summary>
        private static LPFilter lpFilter = null;

        /// <summary>
        /// _displayBufferSize is the number of display points gathered before one plot call.
        /// decimation is how many filtered samples are folded into one display group.
        /// </summary>
        private static short _displayBufferSize;
        private static int decimation;
        private static int decimationOne;
        private static int decimationCycle;
        /// <summary>
        /// Converts the bookmark interval from minutes to samples: minutes * 60 * 1000 / sample
        /// time in ms. For example, 5 minutes at a 2 ms sample time gives 300000 / 2 = 150000
        /// samples. Zero turns automatic bookmarks off.
        /// </summary>
        public int AutoBookmark { get
            {
                return ((((SettingsCore.AutoBookmark) * 60 /*sec*/) * 1000) / SettingsCore.Sampletime);
            }
        }
        private static int decimationSkip;
        private static int decimationProgressBar;
        private static short _filterBufferSize;
        private static double gainProgressBar;
        static Logger myLogger = LogManager.GetLogger("default");
        public bool stop=false;
        /// <summary>
        /// The members below expose the shared static state, so they report the same values for
        /// every instance.
        /// </summary>
        public bool IsAlreadyNotifyRev { get { return isAlreadyNotifyRev; } }
        public bool IsAlreadyNotify { get { return isAlreadyNotify; } set { isAlreadyNotify = value; } }
        public int CountGoodSample { get { return countGoodSample; } }
        public int Count { get { return count; } }
        /// <summary>
        /// Zeros count and index together, so the next processed sample is numbered 1.
        /// </summary>
        public void ResetCounter() { count = 0; index = 0; }

        /// <summary>
        /// StopReally becomes true only after Start has left its loop, saved the last ten seconds
        /// and released the low-pass filter. Setting stop only asks the loop to end.
        /// </summary>
        public bool StopReally { get { return stopReally; } }
        public bool IsFilterSampleCutOff { get { return isFilterSampleCutOff; } }

        /// <summary>
        /// Lead-reverse checks keep running until five consecutive checks find nothing. A positive
        /// check, or recovery from an alert, sets the counter back to zero.
        /// </summary>
        const int MAX_LEADREVERSE_CHECK = 5;
        private static int _countOfLeadReverse = 0;


        /// <summary>
        /// True whenever the last parsed sample reported a detached electrode or a device fault.
        /// </summary>
        public bool IsElectrodeFail
        {
            get
            {
                if (electrodeFail == ELECTRODE.OK)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// False while the device keeps sending samples whose Type is non-zero.
        /// </summary>
        public bool IsGoodPacket
        {
            get
            {
                if (lostingNumPackets != 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Reads the rev button state through ma.LaunchOnMainThread and returns the captured local,
        /// which starts as false.
        /// </summary>
        public bool IsRevButtonEnabled
        {
            get
            {
                bool value = false;
                ma.LaunchOnMainThread(delegate ()
                {
                    value = ma.MyButton.btnRev_enable;
                });
                return value;
            }
        }

        /// <summary>
        /// Prepares the shared state for one acquisition. It binds to ma's raw queue and filtered
        /// list, loads timing and progress-bar settings, applies display geometry, then creates
        /// filters for NumOfLeads - 4 channels. The smoothing variant of the low-pass filter is
        /// chosen when the exam's print-out low-pass type is non-zero.
        /// </summary>
        public Filter (views.MainFormView mainFormView)
        {
            ma = mainFormView;
            _bufSampleRow = ma.BufSampleRow;
            _bufSampleFiltered = ma.BufSampleACHP;
            _sampleTime = SettingsCore.Sampletime;

            // The progress-bar decimation and gain are read only here, not refreshed on each loop
            // round as the display geometry is.
            decimationProgressBar = SettingsCore.DimAndTimeProgressBar.decimation;
            gainProgressBar = SettingsCore.ProgressbarGain;

            _filterSampleCutOff = SettingsCore.FilterSampleCutOff;

            ApplyDimensionAndTime();

            CreateFilter((ushort)(Enumeration.LeadFacility.Instance.NumOfLeads - 4), mainFormView.DatabaseExam.PrintOutInfo.LPFlt_Type != 0);
            // Right after CreateFilter the cached selections equal ma's, so this call switches
            // nothing. It takes effect when called later, after a filter choice on ma has changed.
            SetupFilter();
            count = 0;
            // One minute of samples, the amount FilterCutHeadSample removes each time.
            NUM_CUTTED_SAMPLE = SettingsCore.SampleIn1Second * 60;//1 Min
        }

        /// <summary>
        /// Copies display and print geometry from the settings into the static fields. When the
        /// display decimation differs from the stored one, it sets isDecimationChanged and restarts
        /// decimationSkip; an unchanged decimation clears the flag. The flag therefore lasts at
        /// most until the next call, which Start makes on every round. The first call always counts
        /// as a change, because decimation starts at 0.
        /// </summary>
        public void ApplyDimensionAndTime()
        {
            DIMENSIONANDTIME dimAndTimeDisplay = SettingsCore.DimAndTimeDisplay;
            DIMENSIONANDTIME dimAndTimePrint = SettingsCore.DimAndTimePrint;

            _rate = dimAndTimeDisplay.rate;
            _pixelXmm = dimAndTimeDisplay.pixelX1mm;
            _campioniPerPixel = dimAndTimeDisplay.campioniX1pixel;
            _campioniPerPixelProgressBar = SettingsCore.DimAndTimeProgressBar.campioniX1pixel;
            _campioniXmm = dimAndTimeDisplay.campioniX1mm;
            _campioniXmmProgressBar = SettingsCore.DimAndTimeProgressBar.campioniX1mm;


            _displayBufferSize = dimAndTimeDisplay.displayBufferSize;
            if (decimation != dimAndTimeDisplay.decimation)
            {
                isDecimationChanged = true;
                decimationSkip = 0;
            }
            else
            {
                isDecimationChanged = false;
            }

            decimation = dimAndTimeDisplay.decimation;
            decimationCycle = dimAndTimeDisplay.decimationCycle;
            _pixelXmmPrint = dimAndTimePrint.pixelX1mm;
        }
        /// <summary>
        /// Reads the status fields of one raw sample into shared state and raises one-shot UI
        /// events. A change in the set of failed electrodes re-arms the alert, so the new pattern
        /// gets reported. A return to zero only sets ELECTRODE.OK and leaves the latch for Start to
        /// clear after one second of good signal.
        /// </summary>
        private void ParseFlags(RawSample rawSample)
        {
            ELECTRODE eLECTRODE = electrodeFail;
            if (rawSample.LeadInfo.ElectrodeFail != 0)
            {
                electrodeFail = rawSample.LeadInfo.ElectrodeFail;
                if (eLECTRODE != electrodeFail)
                {
                    isAlreadyNotify = false;
                }
            }
            else
            {
                electrodeFail = ELECTRODE.OK;
            }
            // The UI receives every battery level change. The low-battery popup appears the first
            // time the level falls below 30, and only Start clears that latch.
            ushort num = batteryPercentage;
            batteryPercentage = rawSample.BatteryPercent;
            if (num != batteryPercentage)
            {
                ma.LaunchOnMainThread(delegate ()
                {
                    ma.BatteryPercentage(rawSample.BatteryPercent);
                });
                if ((batteryPercentage < 30) & !isAlreadyNotifyBatteryLow)
                {
                    isAlreadyNotifyBatteryLow = true;
                    string text = ResourceLocalizer.LocalizeString("searchhdplus.battery_low");
                    myLogger.Trace(text);
                    ma.ShowPopUp(Enumeration.LOG_LEVEL.WARN, text, true);
                }
            }
            // Edge detection on the device button: PUSHED fires AUTOEvent once, and only a
            // RELEASED sample re-arms it, so holding the button down does not repeat the event.
            if (!isAlreadyNotifyHDButton && rawSample.ButtonPressed == BUTTON.PUSHED)
            {
                ma.LaunchOnMainThread(delegate ()
                {
                    ma.AUTOEvent(null, null);
                });
                isAlreadyNotifyHDButton = true;
            }
            else if (isAlreadyNotifyHDButton && rawSample.ButtonPressed == BUTTON.RELEASED)
            {
                isAlreadyNotifyHDButton = false;
            }
            // A non-zero Type marks a lost packet, and the run length grows by one for each such
            // sample. When the run length equals the sample's Index, the alert latch is cleared so
            // the loss can be reported again.
            if (rawSample.Type != 0)
            {
                lostingNumPackets++;
                if ((rawSample.Index) == lostingNumPackets)
                {
                    isAlreadyNotify = false;
                }
            }
            else
            {
                lostingNumPackets = 0;
            }
        }

        /// <summary>
        /// Caches ma's current filter choices, then initialises the heart-rate detector and the
        /// high-pass, AC and low-pass filters for nrOfChannels channels at the configured sample
        /// resolution. The AC choice is converted by enum name, so each name in Enumeration.ACFreq
        /// must also exist in ACFilter.ACFreq, or Enum.Parse throws ArgumentException. The low-pass
        /// choice is cast by numeric value.
        /// </summary>
        public void CreateFilter (ushort nrOfChannels, bool smoothingFilter)
        {
            _filterHP = ma.FilterHP;
            _filterAC = ma.FilterAC;
            _filterMuscolar = ma.FilterMuscolar;

            int[] block = new int[nrOfChannels];

            RealtimeDetect.InitializeHRLibrary((int)SettingsCore.SampleResolution);
            RealtimeDetect.ResetComputeAvgRRState();
            RealtimeDetect.SynchQRSInit(RealtimeDetect.SENSITIVITY.STANDARD, true);

            HPFilter.HPinit((short)nrOfChannels, (int)SettingsCore.SampleResolution);
            ACFilter.ACinit((short)nrOfChannels, (ACFilter.ACFreq)Enum.Parse(typeof(ACFilter.ACFreq), _filterAC.ToString()), (int)SettingsCore.SampleResolution);
            lpFilter = new LPFilter((short)nrOfChannels, (LPFilter.LPFreq)_filterMuscolar, (int)SettingsCore.SampleResolution, smoothingFilter);
        }

        /// <summary>
        /// Applies filter changes made on ma since the last call. HP and AC are mapped by enum name
        /// and LP by numeric value, and each is switched only when it differs from its cached
        /// selection.
        /// </summary>
        public void SetupFilter()
        {
            if (_filterHP != ma.FilterHP)
            {
                _filterHP = ma.FilterHP;
                HPFilter.HPSwitchFilter((HPFilter.HPFreq)Enum.Parse(typeof(HPFilter.HPFreq), _filterHP.ToString()));
            }
            if (_filterAC != ma.FilterAC)
            {
                _filterAC = ma.FilterAC;
                ACFilter.ACSwitchFilter((ACFilter.ACFreq)Enum.Parse(typeof(ACFilter.ACFreq), _filterAC.ToString()));
            }
            if (_filterMuscolar != ma.FilterMuscolar)
            {
                _filterMuscolar = ma.FilterMuscolar;
                if (lpFilter != null)
                {
                    lpFilter.LPSwitchFilter((LPFilter.LPFreq)_filterMuscolar);
                }
            }
        }

        /// <summary>
        /// Runs the low-pass filter on one multichannel sample into a new array of the same length.
        /// The input flag is always 0 and the output flag is discarded.
        /// </summary>
        public short[] ParseFilterMuscolar (short[] sample)
        {
            short[] result = new short[sample.Length];
            short flag = 0;
            lpFilter.Filter(sample, flag, result, out flag);
            return result;
        }

        /// <summary>
        /// Runs the high-pass filter into a new array, then the AC filter in place on that array,
        /// so the order is HP then AC. The lead-fail flags and pacemaker mark go in by ref and are
        /// replaced by the values the HP filter returns; Start uses the returned flags to choose
        /// which leads to blank.
        /// </summary>
        public short[] ParseFilterBase(int[] sample, ref short in_flags, ref bool in_paceMaker)
        {
            short[] result = new short[sample.Length];
            short out_flag = 0;
            bool out_paceMaker = false;

            HPFilter.HPfilter(sample, in_flags, in_paceMaker, result, out out_flag, out out_paceMaker);
            ACFilter.ACfilter(result, result);
            in_flags = out_flag;
            in_paceMaker = out_paceMaker;

            return result;
        }


        /* 
         * return true if de corrente lead X e' scollegato
         * 
        */

        public BitArray ParseElectrodeFail(ELECTRODE electrodesFail)
        {
            // Holds one bit per channel, NumOfLeads - 4 in all; a set bit means the lead is
            // treated as disconnected.
            BitArray bitArray = new BitArray(((Enumeration.LeadFacility.Instance.NumOfLeads - 4)), false);

            // in caso di stato di overflow, tutte e 8 le derivazioni vengono segnalate come sconnesse
            if (electrodesFail == ELECTRODE.OK)
                return bitArray;
            if(electrodesFail.HasFlag(ELECTRODE.FAULT))
            {
                return new BitArray(bitArray.Length, true);
            }
            // A detached RA or LA electrode marks every lead as failed except one lead position.
            // When both flags are set, the LA branch builds a fresh all-true array, so only the
            // V_LEFT position stays clear.
            if(electrodesFail.HasFlag(ELECTRODE.RA))
            {
                bitArray = new BitArray(bitArray.Length, true);
                bitArray[Enumeration.LeadFacility.Instance.FindPosition (LEAD.V_RIGHT)] = false;
            }
            if (electrodesFail.HasFlag(ELECTRODE.LA))
            {
                bitArray = new BitArray(bitArray.Length, true);
                bitArray[Enumeration.LeadFacility.Instance.FindPosition(LEAD.V_LEFT)] = false;
            }
            // Each chest or extra electrode adds only its own lead on top of any limb result. The
            // three extra electrodes map to ExtraLeads[0] to ExtraLeads[2].
            if (electrodesFail.HasFlag(ELECTRODE.V1))
                bitArray[Enumeration.LeadFacility.Instance.FindPosition(LEAD.V1)] = true;
            if (electrodesFail.HasFlag(ELECTRODE.V2))
                bitArray[Enumeration.LeadFacility.Instance.FindPosition(LEAD.V2)] = true;
            if (electrodesFail.HasFlag(ELECTRODE.V3))
                bitArray[Enumeration.LeadFacility.Instance.FindPosition(LEAD.V3)] = true;
            if (electrodesFail.HasFlag(ELECTRODE.V4))
                bitArray[Enumeration.LeadFacility.Instance.FindPosition(LEAD.V4)] = true;
            if (electrodesFail.HasFlag(ELECTRODE.V5))
                bitArray[Enumeration.LeadFacility.Instance.FindPosition(LEAD.V5)] = true;
            if (electrodesFail.HasFlag(ELECTRODE.V6))
                bitArray[Enumeration.LeadFacility.Instance.FindPosition(LEAD.V6)] = true;
            if (electrodesFail.HasFlag(ELECTRODE.RL))
                bitArray[Enumeration.LeadFacility.Instance.FindPosition(Enumeration.LeadFacility.Instance.ExtraLeads[0])] = true;
            if (electrodesFail.HasFlag(ELECTRODE.ECGX))
                bitArray[Enumeration.LeadFacility.Instance.FindPosition(Enumeration.LeadFacility.Instance.ExtraLeads[1])] = true;
            if (electrodesFail.HasFlag(ELECTRODE.ECGY))
                bitArray[Enumeration.LeadFacility.Instance.FindPosition(Enumeration.LeadFacility.Instance.ExtraLeads[2])] = true;
            return bitArray;
        }

        /// <summary>
        /// Packs up to 16 bits into a short, with bit 0 as the lowest bit. For example, bits 0 and
        /// 2 set give the bytes {5, 0} and the value 5. BitArray.CopyTo throws ArgumentException if
        /// the array holds more bits than two bytes can take.
        /// </summary>
        private short ConvertToShort(BitArray bits)
        {
            //Convert BitArray to byte[]
            byte[] bytes = new byte[2];
            bits.CopyTo(bytes, 0);
            //Convert byte[] to short
            return (short)BitConverter.ToUInt16(bytes, 0);
        }

        /// <summary>
        /// Runs the acquisition loop on the calling thread until stop is set. Each round re-reads
        /// the display geometry, blocks on ma.waitHandleFilter, then processes as many raw samples
        /// as were queued at that moment. Per sample the order is: flags, alerts, filtering, lead
        /// blanking, append, background checks, bookmark, heart rate, power-off, display
        /// decimation, progress bar, print, trimming and position advance.
        /// </summary>
        [ObfuscationAttribute(Feature = "msil encryption, control flow", Exclude = true)]
        public void Start()
        {
            Queue<Campione> _bufSampleDisplay = new Queue<Campione>();
            index = 0;
            count = 0;
            countGoodSample = 0;
            countBadSample = 0;
            countDisplay = 0;
            countTotalLeadFail = 0;
            isAlreadyNotifyBatteryLow = false;
            isAlreadyNotify = false;
            isAlreadyNotifyRev = false;
            int[] block;
            DateTime countEvent = DateTime.Now;
            isAlreadyNotifyHDButton = false;

            _countOfLeadReverse = 0;
            // _moltiply is 1 at a sample resolution of 1000 and 2 otherwise. It scales the
            // lost-packet count and is passed to both detectors; fiveSecondInSamples is then 5000
            // or 2500.
            int _moltiply = 2;
            if ((int)SettingsCore.SampleResolution == 1000)
                _moltiply = 1;
            int fiveSecondInSamples = 5000 / _moltiply;

            ma.LaunchOnMainThread(delegate ()
            {
                ma.StartProgressHeart();
            });
            ma.LaunchOnMainThread(delegate
            {
                ma.MyButton.btnRev_enable = isAlreadyNotifyRev;
            });

            // j is the realtime print interval in samples, PrintRealtimeInterval / sample time;
            // for example 10000 / 2 = 5000.
            int PrintRealtimeInterval = SettingsCore.PrintRealtimeInterval;
            int j = PrintRealtimeInterval / _sampleTime;
            Campione campioneBase = null;
            while (!stop)
            {
                ApplyDimensionAndTime();
                // Blocks until the producer signals. The queue length is then read once, so the
                // for loop ends even if more samples arrive meanwhile.
                ma.waitHandleFilter.WaitOne();
                _filterBufferSize = (short)_bufSampleRow.Count();
                for (int i = 0; i < _filterBufferSize; i++)
                {
                    if (stop)
                        break;

                    RawSample rawSample;
                    lock(_bufSampleRow)
                    {
                        rawSample = _bufSampleRow.Dequeue();
                    }
                    block = rawSample.Channels;
                    ParseFlags(rawSample);

                    // On the first faulty sample, the saturation, electrode, force-button and
                    // alarm UI calls are raised once; the latch then holds them back until
                    // recovery.
                    if (electrodeFail != ELECTRODE.OK)
                    {
                        countGoodSample = 0;
                        countBadSample++;
                        if (!isAlreadyNotify)
                        {
                            ma.LaunchOnMainThread(delegate ()
                            {
                                ma.Saturation(true);
                            });
                            ma.LaunchOnMainThread(delegate ()
                            {
                                ma.ElectrodeFail(electrodeFail);
                            });
                            ma.LaunchOnMainThread(delegate ()
                            {
                                ma.ForceButtonEnable(true);
                            });
                            ma.LaunchOnMainThread(delegate ()
                            {
                                ma.AlarmPlay(true);
                            });

                            isAlreadyNotify = true;
                            countEvent = DateTime.Now;
                        }
                    }
                    else if (!isAlreadyNotify && lostingNumPackets!=0)
                    {
                        if (lostingNumPackets * _moltiply >= SettingsCore.LimitShowLostingPacket)
                        {
                            ma.LaunchOnMainThread(delegate ()
                            {
                                ma.LostinPackets(lostingNumPackets);
                            });
                            ma.LaunchOnMainThread(delegate ()
                            {
                                ma.Saturation(true);
                            });

                            isAlreadyNotify = true;
                            countEvent = DateTime.Now;
                        }
                    }
                    else
                    {
                        // An alert is cleared only once at least one second has passed since it
                        // was raised, so a short good stretch does not clear it. Clearing also
                        // restarts the power-off count and the lead-reverse checks.
                        if (isAlreadyNotify)
                        {
                            TimeSpan diffResult = DateTime.Now - countEvent;
                            if (diffResult.TotalSeconds >= 1)
                            {
                                ma.LaunchOnMainThread(delegate ()
                                {
                                    ma.ForceButtonEnable(false);
                                });
                                ma.LaunchOnMainThread(delegate ()
                                {
                                    ma.Saturation(false);
                                });
                                ma.LaunchOnMainThread(delegate ()
                                {
                                    ma.ElectrodeFail(electrodeFail);
                                });
                                myLogger.Trace("Reset isAlreadyNotify|countTotalLeadFail|_countOfLeadReverse");
                                isAlreadyNotify = false;
                                countTotalLeadFail = 0;
                                _countOfLeadReverse = 0;
                            }
                        }

                        if (lostingNumPackets == 0)
                        {
                            countGoodSample++;
                        }
                    }

                    // Turns the electrode state into per-lead flags for the HP filter. The filter
                    // returns the flags it actually used, and these are rebuilt into a BitArray
                    // cut to the lead count.
                    short _flags = ConvertToShort(ParseElectrodeFail(electrodeFail));
                    PACE_MAKER pm = rawSample.PaceMaker;
                    bool _paceMaker = pm.IsPM;
                    
                    short[] filteredArray_hp_ac = ParseFilterBase(block, ref _flags, ref _paceMaker);
                    short[] filteredLpArray = ParseFilterMuscolar(filteredArray_hp_ac);

                    byte[] bytes = BitConverter.GetBytes(_flags);
                    BitArray bitArray = new BitArray(new byte[] { bytes[0], bytes[1] });
                    bitArray.Length = ((Enumeration.LeadFacility.Instance.NumOfLeads - 4));
                    // isLeadVal stays true only if every lead bit is set, that is, when all leads
                    // are off.
                    bool isLeadVal = true;
                    for (int x = 0; x < bitArray.Count; x++)
                    {
                        if (bitArray[x] == true)
                        {
                            if (!SettingsCore.LeadFailMask)
                            {
                                // A detached lead draws a square wave unless LeadFailMask is set.
                                // count % 255 from 0 to 124 gives the lead's leadQuadValue entry
                                // and 125 to 254 gives 0, so the level lasts 125 samples and the
                                // zero lasts 130. Both the HP/AC value and the LP value are
                                // overwritten.
                                if ((count % 255) > 124)
                                {
                                    filteredArray_hp_ac[x] = 0;
                                    filteredLpArray[x] = 0;
                                }
                                else
                                {
                                    filteredArray_hp_ac[x] = leadQuadValue[x];
                                    filteredLpArray[x] = leadQuadValue[x];
                                }
                            }
                        }
                        else
                        {
                            isLeadVal = false;
                        }
                    }

                    // index and count rise together here. With count matching the list length, the
                    // new Campione sits at _bufSampleFiltered[count - 1] after the append and
                    // carries index as its Index.
                    index++;
                    count++;

                    campioneBase = new Campione(block, filteredArray_hp_ac, filteredLpArray, _distanceMm, _distancePx, SettingsCore.Gain, _rate, _paceMaker, bitArray, index, _pixelXmm, IsGoodPacket);
                    _bufSampleFiltered.Add(campioneBase);

                    #region Lead Reverse Detect

                    // Runs every five seconds of samples while the setting is on, no electrode is
                    // detached, and fewer than MAX_LEADREVERSE_CHECK consecutive checks have come
                    // back negative. GetRange copies the window under the list's lock, so the task
                    // keeps its own list even after the loop trims the head.
                    if (_countOfLeadReverse < MAX_LEADREVERSE_CHECK &&
                        SettingsCore.LeadReverse &&
                        electrodeFail == ELECTRODE.OK &&
                        count % fiveSecondInSamples == 0)
                    {
                        // count is read and the window copied when the task is queued.
                        // The window is the previous five seconds plus the current five.
                        // For example, with 2500-sample blocks and count = 5000, the range
                        // is 0..4999. With count = 2500, only 0..2499 is used.
                        int countf5 = count / fiveSecondInSamples * fiveSecondInSamples;
                        int countp = fiveSecondInSamples;
                        if (countf5 <= fiveSecondInSamples)
                        {
                            countp = 0; //prime 5 secondi, nessun prima da aggiungere
                        }
                        List<Campione> _bufLeadRev;
                        lock (_bufSampleFiltered)
                        {
                            _bufLeadRev = _bufSampleFiltered.GetRange(countf5 - fiveSecondInSamples - countp, fiveSecondInSamples + countp);
                        }
                        // The check runs off the loop thread. A positive result resets the counter
                        // and notifies ma; a negative one increments the counter atomically, so
                        // after five misses in a row no more checks start. Any exception is logged
                        // and shown as a popup.
                        Task.Run(delegate ()
                        {
                            try
                            {
                                if (Cyrinor.scp.SCPHelper.IsLeadReverse(_bufLeadRev, _moltiply))
                                {
                                    _countOfLeadReverse = 0;
                                    ma.LaunchOnMainThread(delegate ()
                                    {
                                        ma.IsLeadReverse();
                                    });
                                }
                                else
                                {
                                    System.Threading.Interlocked.Increment(ref _countOfLeadReverse);
                                }
                            }
                            catch (Exception e)
                            {
                                ma.LaunchOnMainThread(delegate ()
                                {
                                    ma.ShowPopUp(Enumeration.LOG_LEVEL.ERROR, "Lead reverse detection error");
                                });
                                myLogger.Error(e);
                            }
                        });
                    }
                    #endregion

                    #region Arrhythmia Detect

                    // Arrhythmia check. It uses the same five-second trigger and window arithmetic
                    // as the lead-reverse block but has no limit on repeats, and the task receives
                    // a clone of the exam data along with the copied window.
                    if (SettingsCore.ArrhytmiaMode &&
                        electrodeFail == ELECTRODE.OK &&
                        count % fiveSecondInSamples == 0)
                    {
                        int countf5 = count / fiveSecondInSamples * fiveSecondInSamples;
                        int countp = fiveSecondInSamples;
                        if (countf5 <= fiveSecondInSamples)
                        {
                            countp = 0; //prime 5 secondi, nessun prima da aggiungere
                        }
                        List<Campione> _buf5sec;
                        lock (_bufSampleFiltered)
                        {
                            _buf5sec = _bufSampleFiltered.GetRange(countf5 - fiveSecondInSamples - countp, fiveSecondInSamples + countp);
                        }
                        Task.Run(delegate ()
                        {
                            try
                            {

                                (bool, string) isArrhtmia = Cyrinor.scp.SCPHelper.IsArrhytmiaDetection(ma.DatabaseExam.Clone(), _buf5sec, _moltiply);
                                // Item1 tells whether an arrhythmia was found. Item2 is passed on
                                // to ma.IsArrhytmia.
                                if (isArrhtmia.Item1)
                                {
                                    ma.LaunchOnMainThread(delegate ()
                                    {
                                        ma.IsArrhytmia(isArrhtmia.Item2);
                                    });
                                }
                            }
                            catch (Exception e)
                            {
                                ma.LaunchOnMainThread(delegate ()
                                {
                                    ma.ShowPopUp(Enumeration.LOG_LEVEL.ERROR, "Arrhythmia detection error");
                                });
                                myLogger.Error(e);
                            }
                        });
                    }
                    #endregion

                    // AutoBookmark is tested for zero first, because a zero interval would make
                    // the modulo throw DivideByZeroException. With an interval of 150000,
                    // bookmarks are set at index 150000, 300000 and so on.
                    if (AutoBookmark!=0 && index % AutoBookmark == 0)
                    {
                        ma.LaunchOnMainThread(delegate ()
                        {
                            ma.SetBookmark();
                        });
                    }

                    #region Heart Rate

                    // QRS detection uses the HP/AC output rather than the low-pass one, with the
                    // lead-fail bits packed into a short.
                    bool isPeakDetected = RealtimeDetect.FastQRSDetector(filteredArray_hp_ac, _paceMaker, ConvertToShort(bitArray));

                    short aRR;
                    short hr;
                    // ComputeAvgRR returns true when it has a new average. The values are copied
                    // into locals before they are handed to the main-thread delegate.
                    bool autoHR = RealtimeDetect.ComputeAvgRR(isPeakDetected, out aRR, out hr);
                    short hr_out= hr;
                    string rr_out=aRR.ToString();
                    
                    ma.QRSPlay(isPeakDetected);
                    if (autoHR)
                    {
                        ma.LaunchOnMainThread(delegate ()
                        {
                            ma.HeartRate(hr_out);
                            ma.DatabaseExam.AvgRR = rr_out;
                        });
                    }
                    #endregion


                    // isFilterSampleCutOff latches true once count reaches the configured
                    // FilterSampleCutOff and stays true for the rest of this Filter's life.
                    if (!isFilterSampleCutOff)
                    {
                        if (count >= SettingsCore.FilterSampleCutOff)
                        {
                            isFilterSampleCutOff = true;
                        }
                    }

                    // countTotalLeadFail grows only while all leads are off. It is reset by
                    // recovery from an alert or by the power-off below.
                    if (isLeadVal)
                    {
                        if (countTotalLeadFail++ >= int.MaxValue)
                        {
                            countTotalLeadFail = ((int)SettingsCore.HdPlusPowerOff*60)*1000;   //set at the max value [minute]
                        }
                    }
                    // The power-off threshold in samples is minutes * 60 * 1000 / sample time. For
                    // example, 30 minutes at 2 ms gives 1800000 / 2 = 900000 samples. NEVER turns
                    // the check off.
                    if (SettingsCore.HdPlusPowerOff != Enumeration.HDPLUS_POWEROFF.NEVER && countTotalLeadFail >= ((int)SettingsCore.HdPlusPowerOff * 60) * 1000 / SettingsCore.Sampletime)
                    {
                        //120[mins] * 60[secs] * 1000[millisecs] / 5[millisecs] = 1.440.000 [cycles]
                        myLogger.Info("HdPlusPowerOff, countTotalLeadFail=" + countTotalLeadFail);

                        ma.LaunchOnMainThread(delegate ()
                        {
                            ma.ShoutDownHDplus();
                        });
                        countTotalLeadFail = 0;
                    }

                    // The rev button is enabled once per Start, after HeartTimeAuto samples on the
                    // realtime screen.
                    if (!isAlreadyNotifyRev && (count >= SettingsCore.HeartTimeAuto) & SettingsCore.Screen == Enumeration.SCREEN.REALTIME)
                    {
                        ma.LaunchOnMainThread(delegate ()
                        {
                            ma.MyButton.btnRev_enable = true;
                        });
                        isAlreadyNotifyRev = true;
                    }



                    if (count % decimation == 0)
                    {
                        if (++countDecimation % decimationCycle == 0)
                        {
                            decimationOne = 1;
                            countDecimation = 0;
                        }
                    }
                    decimationOne = 0;
                    // Right after a decimation change, grouping pauses while decimationSkip climbs
                    // to decimation, which takes decimation + 1 samples unless the next round
                    // clears the flag first.
                    if (isDecimationChanged)
                    {
                        if (decimationSkip++ >= decimation)
                        {
                            isDecimationChanged = false;
                        }
                    }
                    else if (count % (decimation + decimationOne) == 0)
                    {
                        // A group larger than 4 is reduced to four points: the first sample, the
                        // minimum and maximum of the inner samples, and the last sample. For
                        // example, with decimation 10 and count 100, the first is item 90, min and
                        // max come from items 91 to 98, and the last is item 99.
                        if ((decimation + decimationOne) > 4)
                        {

                            //Add first sample
                            campioneBase = _bufSampleFiltered[count - decimation - decimationOne];
                            _bufSampleDisplay.Enqueue(campioneBase);

                            //Find Min and Max
                            Campione min = ParseMin(_bufSampleFiltered.GetRange(count - decimation - decimationOne + 1, decimation + decimationOne - 2));
                            Campione max = ParseMax(_bufSampleFiltered.GetRange(count - decimation - decimationOne + 1, decimation + decimationOne - 2));

                            //Add Max and Min in order
                            if(min.DistancePx <= max.DistancePx)
                            {
                                _bufSampleDisplay.Enqueue(min);
                                _bufSampleDisplay.Enqueue(max);
                            }
                            else
                            {
                                int index = min.Index;
                                min.Index = max.Index;
                                max.Index = index;
                                _bufSampleDisplay.Enqueue(max);
                                _bufSampleDisplay.Enqueue(min);
                            }

                            //Add last Sample
                            campioneBase = _bufSampleFiltered[count - 1].Clone();
                            campioneBase.DistanceMm = _bufSampleFiltered[count - 1].DistanceMm;
                            campioneBase.DistancePx = _bufSampleFiltered[count - 1].DistancePx;
                            _bufSampleDisplay.Enqueue(campioneBase);

                            countDisplay += 4;
                        }
                        else
                        {
                            // Small groups go to the display unreduced, one point per sample. For
                            // example, with decimation 4 and count 100, items 96 to 99 are queued.
                            foreach (Campione campione in _bufSampleFiltered.GetRange(count - decimation - decimationOne, decimation))
                            {
                                _bufSampleDisplay.Enqueue(campione);

                                countDisplay++;
                            }
                        }

                        // Once at least _displayBufferSize points are waiting, every queued point
                        // is turned into a display row, x position and pacemaker mark, and all are
                        // sent in one Plot call. With the pacemaker setting off, the marks are
                        // replaced by an all-false array.
                        if ((countDisplay != 0) && (countDisplay >= _displayBufferSize))
                        {
                            int[][] aSample = new int[countDisplay][];
                            double[] aDistance = new double[countDisplay];
                            bool[] aPaceMaker = new bool[countDisplay];

                            for (int a = 1; a <= countDisplay; a++)
                            {
                                Campione campione = _bufSampleDisplay.Dequeue();

                                aSample[a - 1] = campione.ToDisplay();
                                aDistance[a - 1] = campione.DistancePx;
                                aPaceMaker[a - 1] = campione.Pacemaker;
                            }
                            if (!SettingsCore.PaceMaker)
                            {
                                aPaceMaker = new bool[countDisplay];
                            }
                            countDisplay = 0;

                            ma.LaunchOnMainThread(delegate ()
                            {
                                ma.DisplayEcg.Plot(aSample, aDistance, aPaceMaker, stop);
                            });
                        }
                    }


                    // Every decimationProgressBar samples by index, four points on the
                    // ProgressLead are built: first, min, max and last. They are scaled with the
                    // progress-bar gain and rate and all placed at the progress-bar x position.
                    if (index % (decimationProgressBar + decimationOne) == 0)
                    {
                        short[] Values = new short[4];
                        double[] Distances = new double[4];
                        int[] Indexes = new int[4];
                        double d = 0;
                        Campione minimi = null;

                        // ni is clamped to 0, so reading the first point cannot use a negative
                        // position early in the acquisition.
                        int ni = count - decimationProgressBar - decimationOne;
                        if (ni < 0)
                            ni = 0;
                        campioneBase = _bufSampleFiltered[ni];

                        Indexes[0] = campioneBase.Index;
                        Values[0] = Campione.ToDisplay(campioneBase.Index, campioneBase.ValueFilterACHP, SettingsCore.ProgressbarGain, SettingsCore.ProgressbarRate, _pixelXmm, Enumeration.LeadFacility.Instance.ProgressLead, out d);
                        Distances[0] = _distancePxProgressBar;

                        minimi = ParseMin(_bufSampleFiltered.GetRange(count - decimationProgressBar - decimationOne + 1, decimationProgressBar + decimationOne - 2), Enumeration.LeadFacility.Instance.ProgressLead);
                        Campione massimi = ParseMax(_bufSampleFiltered.GetRange(count - decimationProgressBar - decimationOne + 1, decimationProgressBar + decimationOne - 2), Enumeration.LeadFacility.Instance.ProgressLead);

                        // Min and max get adjacent Index values, the earlier one by x position
                        // being one below the later, so the four points stay ordered by index.
                        if (minimi.DistancePx <= massimi.DistancePx)
                        {
                            minimi.Index = massimi.Index - 1;
                            Values[1] = Campione.ToDisplay(minimi.Index, minimi.ValueFilterACHP, SettingsCore.ProgressbarGain, SettingsCore.ProgressbarRate, _pixelXmm, Enumeration.LeadFacility.Instance.ProgressLead, out d);
                            Values[2] = Campione.ToDisplay(massimi.Index, massimi.ValueFilterACHP, SettingsCore.ProgressbarGain, SettingsCore.ProgressbarRate, _pixelXmm, Enumeration.LeadFacility.Instance.ProgressLead, out d);
                            Indexes[1] = minimi.Index;
                            Indexes[2] = massimi.Index;
                        }
                        else
                        {
                            minimi.Index = massimi.Index + 1;
                            Values[2] = Campione.ToDisplay(minimi.Index, minimi.ValueFilterACHP, SettingsCore.ProgressbarGain, SettingsCore.ProgressbarRate, _pixelXmm, Enumeration.LeadFacility.Instance.ProgressLead, out d);
                            Values[1] = Campione.ToDisplay(massimi.Index, massimi.ValueFilterACHP, SettingsCore.ProgressbarGain, SettingsCore.ProgressbarRate, _pixelXmm, Enumeration.LeadFacility.Instance.ProgressLead, out d);
                            Indexes[2] = minimi.Index;
                            Indexes[1] = massimi.Index;
                        }
                        Distances[1] = _distancePxProgressBar;
                        Distances[2] = _distancePxProgressBar;


                        campioneBase = _bufSampleFiltered[count - 1];
                        Values[3] = Campione.ToDisplay(campioneBase.Index, campioneBase.ValueFilterACHP, SettingsCore.ProgressbarGain, SettingsCore.ProgressbarRate, _pixelXmm, Enumeration.LeadFacility.Instance.ProgressLead, out d);
                        Indexes[3] = campioneBase.Index;
                        Distances[3] = _distancePxProgressBar;


                        ma.LaunchOnMainThread(delegate ()
                        {
                            ma.ProgressBar.Start(Values, Distances, Indexes, stop);
                        });
                    }

                    // On every sample, realtime print receives the newest sample, low-pass
                    // filtered and scaled with the print pixel size.
                    if (SettingsCore.RealtimePrint && SettingsCore.PrintManOutput != Enumeration.PRINT_MAN_OUTPUT.NONE)
                    {
                        short[][] filteredArraySample = new short[1][];
                        double[] distances = new double[1];
                        bool pacemaker = false;

                        campioneBase = _bufSampleFiltered[count - 1];
                        filteredArraySample[0] = Campione.ToDisplay(campioneBase.Index, campioneBase.ValueFilterLP, SettingsCore.Gain, _rate, _pixelXmmPrint, out distances[0]);
                        pacemaker = campioneBase.isLeadFail;

                        ma.DisplayEcg.PlotPrint(filteredArraySample, distances, pacemaker, stop);
                    }

                    // Every j + FromIdx samples by index, the print range is extended to the
                    // current index and print is restarted. If the list has grown past
                    // HeartTimeLimit, the head trim runs first.
                    if (SettingsCore.RealtimePrint && index % (j + ma.myProgressBar.ReviewPixelRange.FromIdx) == 0)
                    {
                        if (count >= SettingsCore.HeartTimeLimit)
                        {
                            FilterCutHeadSample();
                        }
                        int toIdx = index;
                        // toPx is the progress-bar pixel of the current index: index divided by
                        // samples per pixel.
                        double toPx = (index) /  SettingsCore.DimAndTimeProgressBar.campioniX1pixel;

                        ma.myProgressBar.ReviewPixelRange = new Enumeration.PIXEL_RANGE(ma.myProgressBar.ReviewPixelRange.FromPx, toPx, ma.myProgressBar.ReviewPixelRange.DeltaPx, ma.myProgressBar.ReviewPixelRange.FromIdx, toIdx, ma.myProgressBar.ReviewPixelRange.DeltaIdx);
                        ma.StopAndRestartPrintRealtime();
                    }

                    // Keeps the filtered list bounded: once count reaches HeartTimeLimit, one
                    // minute of samples is dropped from its head.
                    if (count >= SettingsCore.HeartTimeLimit)
                    {
                        FilterCutHeadSample();
                    }


                    // Advances x by one sample, 1 / _campioniXmm mm, then converts with _pixelXmm.
                    // For example, 25 samples per mm and 4 pixels per mm move the trace 0.04 mm,
                    // which is 0.16 pixels.
                    _distanceMm += 1 / _campioniXmm;
                    _distancePx = _distanceMm * _pixelXmm;

                    _distanceMmProgressBar += 1 / _campioniXmmProgressBar;
                    _distancePxProgressBar = _distanceMmProgressBar * _pixelXmm;
                    decimationOne = 0;
                }
            }
            // The exam buffer holds the last 10 seconds filtered, ready for the analysis and the
            // save once StopReally is set.
            lock (_bufSampleFiltered)
            {
                // If fewer than SampleIn10Seconds samples were collected, BufSample10s is left
                // empty.
                ma.BufSample10s.Clear();
                if (_bufSampleFiltered.Count >= SettingsCore.SampleIn10Seconds)
                {
                    ma.BufSample10s.AddRange(_bufSampleFiltered.GetRange(_bufSampleFiltered.Count - SettingsCore.SampleIn10Seconds, SettingsCore.SampleIn10Seconds));
                }
            }
            ma.LaunchOnMainThread(delegate ()
            {
                ma.StopProgressHeart();
            });
            // The low-pass filter is released here, so CreateFilter has to run again before
            // another Start can filter.
            lpFilter?.Dispose();
            lpFilter = null;
            this.stopReally = true;
        }

        /// <summary>
        /// Removes NUM_CUTTED_SAMPLE items from the head of the filtered list and lowers count by
        /// the same amount, under the list lock. index is left unchanged, so sample numbering stays
        /// absolute. RemoveRange throws ArgumentException if the list holds fewer items than that.
        /// </summary>
        private void FilterCutHeadSample()
        {
            lock (_bufSampleFiltered)
            {
                _bufSampleFiltered.RemoveRange(0, NUM_CUTTED_SAMPLE);
                count -= NUM_CUTTED_SAMPLE;
            }
            // The log converts the cut to seconds; for example, 30000 samples at 2 ms gives 60
            // sec.
            myLogger.Debug("Realtime buffer cutted=" + NUM_CUTTED_SAMPLE + " [" + ((NUM_CUTTED_SAMPLE * _sampleTime) / 1000) + "sec]");

            // With realtime print on, the review range's deltas grow by the removed samples and
            // their progress-bar pixels, so its from and to positions stay tied to absolute
            // indices.
            if (SettingsCore.RealtimePrint)
            {
                //Shift PixelRange
                double pixelToAdd = NUM_CUTTED_SAMPLE / SettingsCore.DimAndTimeProgressBar.campioniX1pixel;
                double deltaPx = ma.myProgressBar.ReviewPixelRange.DeltaPx + pixelToAdd;
                int deltaIdx = ma.myProgressBar.ReviewPixelRange.DeltaIdx + NUM_CUTTED_SAMPLE;
                ma.myProgressBar.ReviewPixelRange = new Enumeration.PIXEL_RANGE(ma.myProgressBar.ReviewPixelRange.FromPx, ma.myProgressBar.ReviewPixelRange.ToPx, deltaPx, ma.myProgressBar.ReviewPixelRange.FromIdx, ma.myProgressBar.ReviewPixelRange.ToIdx, deltaIdx);

            }
        }

        /// <summary>
        /// Builds a synthetic Campione whose low-pass values hold each channel's maximum over the
        /// list; ties keep the earlier sample. Its x position comes from the last sample that
        /// raised any channel, and the pacemaker mark is set if any sample has one. Gain, rate,
        /// lead-fail bits and pixel size come from the first sample, and Index is set to that
        /// sample's Index + 2. An empty list throws InvalidOperationException at First.
        /// </summary>
        public static Campione ParseMax(List<Campione> Campioni)
        {
            short[] maximums = new short[Campioni.First().ValueFilterACHP.Length];
            double distanceMm = 0;
            double distancePx = 0;
            bool pm = false;

            // Starting at short.MinValue lets any larger value replace the entry.
            for (int i = 0; i < maximums.Length; i++)
                maximums[i] = short.MinValue;

            foreach (Campione campione in Campioni)
            {
                if (campione.Pacemaker && !pm)
                {
                    pm = campione.Pacemaker;
                }
                for (int i = 0; i < maximums.Length; i++)
                {
                    if (campione.ValueFilterLP != null && maximums[i] < campione.ValueFilterLP[i])
                    {
                        maximums[i] = campione.ValueFilterLP[i];
                        distanceMm = campione.DistanceMm;
                        distancePx = campione.DistancePx;
                    }
                }

                // Channels from NumOfLeads - 4 upward are taken from GetValueFilterAllLead, using
                // the lead number and SettingsCore.Order.
                for (int i = Enumeration.LeadFacility.Instance.NumOfLeads - 4; i < maximums.Length; i++)
                {
                    short _val = campione.GetValueFilterAllLead((LEAD)i, SettingsCore.Order);

                    if (maximums[i] < _val)
                    {
                        maximums[i] = _val;
                        distanceMm = campione.DistanceMm;
                        distancePx = campione.DistancePx;
                    }
                }
            }

            return new Campione(null, null, maximums, distanceMm, distancePx, Campioni[0].Gain, Campioni[0].Rate, pm, Campioni[0].getLeadFail(), Campioni[0].Index + 2, Campioni[0].PixelXmm, true);
        }

        /// <summary>
        /// Single-lead maximum: only the position of lead is filled, other entries stay 0, and the
        /// result is stored as HP/AC values with Index set to the first sample's Index + 1. When
        /// the lead's position lies inside the sample's HP/AC array, the stored value is read;
        /// otherwise it is computed through GetValueFilterACHP.
        /// </summary>
        public static Campione ParseMax(List<Campione> Campioni, LEAD lead)
        {
            short[] maximums;
            maximums = new short[Enumeration.LeadFacility.Instance.Lead.Length];
            double distanceMm = 0;
            double distancePx = 0;
            bool pm = false;

            maximums[Enumeration.LeadFacility.Instance.FindPosition(lead)] = short.MinValue;

            foreach (Campione campione in Campioni)
            {
                if (campione.Pacemaker && !pm)
                {
                    pm = campione.Pacemaker;
                }

                if (Enumeration.LeadFacility.Instance.FindPosition(lead) < campione.ValueFilterACHP.Length)
                {
                    if (campione.ValueFilterACHP != null && maximums[Enumeration.LeadFacility.Instance.FindPosition(lead)] < campione.ValueFilterACHP[Enumeration.LeadFacility.Instance.FindPosition(lead)])
                    {
                        maximums[Enumeration.LeadFacility.Instance.FindPosition(lead)] = campione.ValueFilterACHP[Enumeration.LeadFacility.Instance.FindPosition(lead)];
                        distanceMm = campione.DistanceMm;
                        distancePx = campione.DistancePx;
                    }
                }
                else
                {
                    short _val = campione.GetValueFilterACHP(lead, SettingsCore.Order);

                    if (maximums[Enumeration.LeadFacility.Instance.FindPosition(lead)] < _val)
                    {
                        maximums[Enumeration.LeadFacility.Instance.FindPosition(lead)] = _val;
                        distanceMm = campione.DistanceMm;
                        distancePx = campione.DistancePx;
                    }
                }
            }

            return new Campione(null, maximums, null, distanceMm, distancePx, Campioni[0].Gain, Campioni[0].Rate, pm, Campioni[0].getLeadFail(), Campioni[0].Index + 1, Campioni[0].PixelXmm, true);
        }

        /// <summary>
        /// Single-lead minimum over the HP/AC values, always computed through GetValueFilterACHP.
        /// The result has the same layout as the single-lead ParseMax, and ties keep the earlier
        /// sample.
        /// </summary>
        public static Campione ParseMin(List<Campione> Campioni, LEAD lead)
        {
            short[] minimums = new short[Enumeration.LeadFacility.Instance.Lead.Length];
            double distanceMm = 0;
            double distancePx = 0;
            bool pm = false;
            int index = Enumeration.LeadFacility.Instance.FindPosition(lead);

            // Starting at short.MaxValue lets any smaller value replace the entry.
            minimums[index] = short.MaxValue;
            foreach (Campione campione in Campioni)
            {
                if (campione.Pacemaker && !pm)
                {
                    pm = campione.Pacemaker;
                }

                short _val = campione.GetValueFilterACHP(lead, SettingsCore.Order);

                if (minimums[index] > _val)
                {
                    minimums[index] = _val;
                    distanceMm = campione.DistanceMm;
                    distancePx = campione.DistancePx;
                }
            }

            return new Campione(null, minimums, null, distanceMm, distancePx, Campioni[0].Gain, Campioni[0].Rate, pm, Campioni[0].getLeadFail(), Campioni[0].Index + 1, Campioni[0].PixelXmm, true);
        }

        /// <summary>
        /// Per-channel minimum over the low-pass values and the derived channels, built the same
        /// way as the multi-channel ParseMax but with Index set to the first sample's Index + 1.
        /// </summary>
        public static Campione ParseMin(List<Campione> Campioni)
        {
            short[] minimums = new short[Campioni.First().ValueFilterACHP.Length];
            double distanceMm = 0;
            double distancePx = 0;
            bool pm = false;

            for (int i = 0; i < minimums.Length; i++)
                minimums[i] = short.MaxValue;

            foreach (Campione campione in Campioni)
            {
                if (campione.Pacemaker && !pm)
                {
                    pm = campione.Pacemaker;
                }
                for (int i = 0; i < minimums.Length; i++)
                {
                    if (campione.ValueFilterLP != null && minimums[i] > campione.ValueFilterLP[i])
                    {
                        minimums[i] = campione.ValueFilterLP[i];
                        distanceMm = campione.DistanceMm;
                        distancePx = campione.DistancePx;
                    }
                }

                for (int i = Enumeration.LeadFacility.Instance.NumOfLeads - 4; i < minimums.Length; i++)
                {
                    short _val = campione.GetValueFilterAllLead((LEAD)i, SettingsCore.Order);

                    if (minimums[i] > _val)
                    {
                        minimums[i] = _val;
                        distanceMm = campione.DistanceMm;
                        distancePx = campione.DistancePx;
                    }
                }
            }

            return new Campione(null, null, minimums, distanceMm, distancePx, Campioni[0].Gain, Campioni[0].Rate, pm, Campioni[0].getLeadFail(), Campioni[0].Index + 1, Campioni[0].PixelXmm, true);
        }
    }
}
