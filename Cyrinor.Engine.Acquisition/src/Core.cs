/*
 * Drives an ECG acquisition device through open, real-time start, polling and stop. It turns raw
 * device samples into filtered lead samples, delivers them through events and can cache them to
 * NBT files. Open and Start either work synchronously or hand repeated attempts to TaskRepeat,
 * whose ticks call openTimer_Tick until one succeeds. After Start, the host must keep calling Run:
 * each call reads a batch, debounces electrode faults, applies the HP and AC filters, raises flag
 * events, stores results in a ring buffer and raises OnSamplesEvent per full chunk. Stop, Close,
 * ShutDown and Dispose during acquisition only set flags, and the next Run carries out the stop
 * and the deferred call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using Cyrinor.HDplus.Manager;
using Cyrinor.HDplus.Manager.Sample;
using Cyrinor.ECG;
using NBT;
using System.IO;
using Cyrinor.HDplus.Manager.Device;
using System.Diagnostics;

namespace Cyrinor.Engine.Acquisition
{
    /// <summary>
    /// A static constructor stores one instance in Instance. Create is called only from that
    /// constructor, so once Dispose sets Instance to null it stays null for the rest of the
    /// process.
    /// </summary>
    public sealed class Core : IHeartCore, IDisposable
    {
        /// <summary>
        /// Longest gap in milliseconds between successful reads that Run accepts before it treats
        /// the device as lost and starts an asynchronous reconnect.
        /// </summary>
        const ushort REALTIME_READ_TIMEOUT_MS = 1000;
        const string BEGIN = "BEGIN";
        const string END = "END";
        /// <summary>
        /// Initial value of the ring-buffer write index _count, and the first part of the file name
        /// used by the two-argument CloseNBTdoc overload.
        /// </summary>
        const int START_COUNTER = 0;

        static NLog.Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Period of the TaskRepeat retries started by async Open and Start. It is set to 0 when
        /// such a call targets a USB device, and it also bounds the wait in StopSearch.
        /// </summary>
        ushort _openTimerInSecond = 1;
        /// <summary>
        /// Real-time session state: buffer sizes, samples per millisecond, last read time and the
        /// reconnect flag. InitStartRealtime creates a new one on each first start.
        /// </summary>
        Acquisition _acq;
        /// <summary>
        /// NBT document currently collecting samples. WriteStream replaces it each time it saves a
        /// file, and Run saves the last one when acquisition stops.
        /// </summary>
        NbtDocument _writer;

        /// <summary>
        /// Write index into _asamples, wrapping to 0 at _acq.Asamples_count. Run also tests it for
        /// 0 to skip the oversize warning and to log the waiting message before anything is stored.
        /// </summary>
        ushort _count;
        /// <summary>
        /// Running total of samples processed in this session. It becomes each LeadSample's index,
        /// drives the NBT file split and sets how many dummy samples are produced.
        /// </summary>
        int _iasamples;
        /// <summary>
        /// Ring buffer of the latest processed samples, sized by _acq.Asamples_count.
        /// </summary>
        LeadSample[] _asamples;
        /// <summary>
        /// True when acquisition is not active. It starts true, becomes false only in
        /// InitStartRealtime, and is set back by Stop and by _Open when it drops a previous
        /// connection.
        /// </summary>
        bool _stop = true;
        /// <summary>
        /// Set when a retried open/start fails or reads time out. While it is set, Run feeds dummy
        /// samples, openTimer_Tick forces reconnection, and Start accepts a call even though
        /// acquisition is running.
        /// </summary>
        bool _isOnError;
        /// <summary>
        /// Last battery level reported. Because it starts at 0, the first nonzero reading raises
        /// OnBatteryEvent.
        /// </summary>
        ushort _batteryPercentage;
        /// <summary>
        /// Consecutive lost or corrupted packets, reset by any good sample.
        /// </summary>
        int _lostingNumPackets;
        /// <summary>
        /// Time of the last lost/error report, used to limit reports to one per second. It is null
        /// whenever _lostingNumPackets is 0.
        /// </summary>
        DateTime? _lastNotifyLostAndError;

        /// <summary>
        /// _countGoodSampleSeq counts consecutive samples whose debounced mask is NOISE_CLEAR and
        /// resets on any fault. _countLeadFail counts every faulty sample and only grows.
        /// </summary>
        int _countGoodSampleSeq;
        int _countLeadFail;
        /// <summary>
        /// These three flags record that Dispose, ShutDown or Close asked for a stop while
        /// acquisition was running. Run checks them after finishing the stop and calls the matching
        /// method again.
        /// </summary>
        bool _callFromDispose = false;
        bool _callFromShutDown = false;
        bool _callFromClose = false;

        /// <summary>
        /// When true, Run passes each lead-info value through Tools.PreProcessFrontEndLeadFail
        /// before registering it with the electrode debounce.
        /// </summary>
        public bool PrePocessLeadFail = true;

        public List<Alarm> Alarms { get; set; } = new List<Alarm>();
        public int ConnectionTimeOutMs { get; set; } = 3000;
        public TTL TTLs { get; set; } = new TTL(false);
        /// <summary>
        /// Defaults to 8 and is replaced by the device's channel count on open (outside a
        /// reconnect) and on first start. It sizes the filters, the electrode debounce and each
        /// filtered sample.
        /// </summary>
        public ushort ChannelCount { get; private set; } = (ushort)8;
        /// <summary>
        /// Sample rate requested from the device. InitDevice writes it only when the device reports
        /// a different value.
        /// </summary>
        public ushort SampleResolution { get; set; } = (ushort)500;
        /// <summary>
        /// Applied only to USB and T04 devices, through IDeviceHDV2.SetResolution.
        /// </summary>
        public ushort Resolution { get; set; } = (ushort)2450;
        /// <summary>
        /// bufferSampleMs and NotifySampleMs are passed to Acquisition when a real-time session
        /// starts. Changing them mid-session has no effect until the next first start.
        /// </summary>
        private ushort bufferSampleMs = 15000;
        public ushort NotifySampleMs { get; set; } = 30;

        /// <summary>
        /// Debounce window for electrode-fail changes, converted to samples from the rate: 100 ms
        /// at 500 samples/s is 50 samples.
        /// </summary>
        public const int ELECTRODE_HISTERESYS_MS = 100;
        /// <summary>
        /// Built for the default 500 samples/s and 8 channels (100*500/1000 = 50 samples) until
        /// InitDevice or SetElectrodeFail rebuilds it.
        /// </summary>
        ElectrodeFailHisteresys _electrodeFail = new ElectrodeFailHisteresys(ELECTRODE_HISTERESYS_MS * 500 / 1000, 8);
        bool _firstStartRT = true;
        /// <summary>
        /// These filter settings are static, so every Core instance shares them and they persist
        /// after Dispose.
        /// </summary>
        static ACFreq _ACFrequency = ACFreq.acfreq50Hz;
        static HPFreq _HPFrequency = HPFreq.hpfreqOn;

        public event SamplesHandler OnSamplesEvent;
        public event OpenHandler OnOpenEvent;
        public event CloseHandler OnCloseEvent;
        public event StartHandler OnStartEvent;
        public event StopHandler OnStopEvent;
        public event BatteryHandler OnBatteryEvent;
        public event LeadInfoHandler OnLeadInfoEvent;
        public event PaceMakerHandler OnPaceMakerEvent;
        public event QrsHandler OnQrsEvent;
        public event ButtonHandler OnButtonEvent;
        public event LostHandler OnLostEvent;
        public event SearchHandler OnSearchEvent;
        /// <summary>
        /// Re-raised from the device's slow and fast get-sample events, which InitDevice subscribes
        /// to.
        /// </summary>
        public event SlowFastHandler OnSlowGetSampleEvent, OnFastGetSampleEvent;

        /// <summary>
        /// Folder for NBT cache files. CloseNBTdoc and DeleteNBTdoc read it through Instance, and
        /// each first start deletes the *.nbt files it holds.
        /// </summary>
        public Uri DiskCachePathUri { get; set; } = new Uri(Path.GetTempPath() + "/Cyrinor.Engine.Acquisition/");

        /// <summary>
        /// Se true l'acquisizione sta completando una riconnessione
        /// </summary>
        public bool IsOnReconnect
        {
            // Reads _acq, which is created on the first real-time start.
            get { return _acq.IsOnReconnect; }
        }

        public bool IsOnError
        {
            get
            {
                return _isOnError;
            }
        }

        /// <summary>
        /// Serve a definire la soglia temporale per modificare lo stato di acquisizione con qualsiasi elettrodo
        /// </summary>
        /// <param name="valueMs"></param>
        public void SetElectrodeFail(int valueMs = ELECTRODE_HISTERESYS_MS)
        {
            // Converts milliseconds to samples at the current rate, e.g. 100 ms at 500 samples/s
            // gives 100*500/1000 = 50 samples. The channel count in effect now is captured too.
            _electrodeFail = new ElectrodeFailHisteresys(valueMs * SampleResolution / 1000, ChannelCount);
        }

        /// <summary>
        /// Crea lo unica instanza di HeartCore.
        /// </summary>
        private static void Create()
        {
            // Rejects a second instance. Only the static constructor calls this, and it runs once.
            if (Instance != null)
            {
                throw new ApplicationException("Instance is not Disposed");
            }
            Instance = new Core();
        }

        public static Core Instance { get; private set; }

        /// <summary>
        /// Construttore presente solo per rispettare l'interfaccia Singleton
        /// </summary>
        public Core()
        {
        }

        /// <summary>
        /// Blocco di inizializzazione
        /// </summary>
        static Core()
        {
            // Runs once, before the first use of the type, so Instance is set before any code can
            // read it.
            Create();
        }

        /// <summary>
        /// Device in use. _Open and _Start assign it before the connection is known to succeed.
        /// </summary>
        public IHDplus HdPlus { get; set; }
        /// <summary>
        /// LiteInitialize and OnlyToDongle are passed straight to device.Connect.
        /// </summary>
        public bool LiteInitialize { get; set; }
        public bool OnlyToDongle { get; set; }

        /// <summary>
        /// True se acquisisce nuovi campioni, e il tasks di apertura è running.
        /// </summary>
        public bool IsStarting
        {
            get
            {
                // Covers both a synchronous connection in progress and a pending retry task.
                if (HdPlus?.IsInConnection() == true)
                {
                    return true;
                }
                if (TaskRepeat.IsRunning)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// True se acquisice nuovi campioni in modalita real-time
        /// </summary>
        public bool IsRealtime
        {
            get
            {
                // Reads the device mode directly, so the result can differ from IsStop.
                if (HdPlus?.Device?.Mode == MODE.StartRealtime)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// reset configurazione
        /// </summary>
        /// <param name="device"></param>
        private bool InitDevice(IHDplus device)
        {
            // A device that is not connected is rejected without being assigned to HdPlus.
            if (device.IsConnect() == false)
            {
                return false;
            }

            this.HdPlus = device;
            var result = true;
            try
            {
                // During a reconnect the old channel count is kept, because the ring buffer,
                // filters and debounce were sized for it. _Start compares it afterwards and
                // rebuilds the filters if it changed.
                if (!_acq.IsOnReconnect)
                {
                    ChannelCount = HdPlus.Device.ChannelsCount.Value;
                }
                // The rate is written only when it differs. A rejected write throws, which skips
                // the rest of the setup and lands in the catch below.
                if (HdPlus.Device.SampleResolution != this.SampleResolution)
                {
                    if (!HdPlus.Device.SetSampleResolution(this.SampleResolution))
                    {
                        throw new ApplicationException("SetSampleResolution=" + this.SampleResolution.ToString());
                    }
                }
                // Only USB and T04 devices are cast to IDeviceHDV2 for the resolution setting.
                if (this.HdPlus.TypeDevice == TypeDevice.USB || this.HdPlus.TypeDevice == TypeDevice.T04)
                {
                    if (((IDeviceHDV2)this.HdPlus.Device).Resolution != this.Resolution)
                    {
                        if (!((IDeviceHDV2)this.HdPlus.Device).SetResolution(this.Resolution))
                        {
                            throw new ApplicationException("SetResolution=" + this.Resolution.ToString());
                        }
                    }
                }

                // Integer arithmetic: at 500 samples/s, 1000/500 = 2 and 100/2 = 50 samples of
                // debounce.
                _electrodeFail = new ElectrodeFailHisteresys(ELECTRODE_HISTERESYS_MS / (1000 / HdPlus.Device.SampleResolution.Value), ChannelCount);

                // Each successful InitDevice adds these handlers, and Close removes them before
                // disconnecting.
                HdPlus.Device.OnSlowGetSampleEvent += Device_OnSlowGetSampleEvent;
                HdPlus.Device.OnFastGetSampleEvent += Device_OnFastGetSampleEvent;
            }
            catch (Exception e)
            {
                // Any failure, including a rejected setting, is logged and reported as false
                // rather than thrown.
                result = false;
                _logger.Warn(e);
            }
            return result;
        }

        private void Device_OnFastGetSampleEvent(object sender, GenericEventArgs e)
        {
            OnFastGetSampleEvent?.Invoke(this, e);
        }

        private void Device_OnSlowGetSampleEvent(object sender, GenericEventArgs e)
        {
            OnSlowGetSampleEvent?.Invoke(this, e);
        }

        private void InitStartRealtime(float sampleResolution)
        {
            _logger.Info(BEGIN);
            // Divides the rate by 1000 so Acquisition holds samples per millisecond, e.g. 500
            // becomes 0.5.
            _acq = new Acquisition(WriteDiskCache, NotifySampleMs, sampleResolution / 1000F, BufferSampleMs, ChannelCount);

            FiltersInitialize();
            // Clears old *.nbt files before the new writer opens. CloseNBTdoc saves with
            // FileMode.OpenOrCreate, which does not truncate, so a longer file from an earlier
            // session with the same name would otherwise keep trailing bytes.
            DeleteNBTdoc();

            if (WriteDiskCache)
            {
                _writer = OpenNBTdoc();
            }

            // Resets the ring buffer, counters, error state and deferred-call flags. Clearing
            // _stop here is what lets Run start processing samples.
            _asamples = new LeadSample[_acq.Asamples_count];
            _iasamples = 0;
            _count = START_COUNTER;
            _isOnError = false;
            _electrodeFail.Reset();
            _stop = false;
            _firstStartRT = true;
            _callFromDispose = false;
            _callFromShutDown = false;
            _callFromClose = false;
        }

        /// <summary>
        /// Ferma le acquisizioni sia in searching che in start rt.
        /// </summary>
        public void ShutDown(bool inSync = false)
        {
            _logger.Trace(BEGIN);

            StopSearch();

            // While acquisition runs, only the flag is set and a stop is requested. Run later
            // calls ShutDown again, which then finds IsStop true and closes the connection.
            if (IsStop == false)
            {
                _callFromShutDown = true;
                Stop(inSync);
            }
            else if (HdPlus != null && HdPlus.IsConnect())
            {
                Close();
            }
        }

        /// <summary>
        /// Copies the whole ring buffer into a new array. Before it has wrapped (_iasamples not
        /// above its length), copying starts at index 0; after wrapping it starts after _count and
        /// i wraps back to 0. With 4 slots, _count 2 and a wrapped buffer, the order is 3, 0, 1, 2.
        /// </summary>
        private object[] LastSamples
        {
            get
            {
                ushort count = 0;
                object[] last = new object[_asamples.Length];
                short startIndex = -1;
                //dalle ultime vars ai attuali vars;
                if (_iasamples > _asamples.Length)
                {
                    startIndex = (short)_count;
                }

                for (int i = startIndex + 1; count < _asamples.Length; i++)
                {
                    if (i >= _asamples.Length)
                    {
                        i = 0;
                    }
                    last[count++] = _asamples[i];
                }
                return last;
            }
        }

        /// <summary>
        /// Imposta il filtro Notch a 50Hz.
        /// Se non impostato il default e' 50
        /// </summary>
        public ACFreq ACFrequency
        {
            get
            {
                return _ACFrequency;
            }
            set
            {
                // The filter is switched only on a change, but the value is always stored, and
                // FiltersInitialize applies it again at each first start. This cast relies on
                // ACFreq and ACFilter.ACFreq sharing numeric values, while FiltersInitialize
                // matches them by name.
                if (_ACFrequency != value)
                {
                    ACFilter.ACSwitchFilter((ACFilter.ACFreq)value);
                }
                _ACFrequency = value;
            }
        }

        /// <summary>
        /// Imposta il filtro passa alto del 0,5Hz.
        /// Se non impostato il default e' true
        /// </summary>
        public HPFreq HPFrequency
        {
            get
            {
                return _HPFrequency;
            }
            set
            {
                // Same pattern as ACFrequency: the filter is switched only on a change, and the
                // cast relies on the two HPFreq enums sharing numeric values.
                if (_HPFrequency != value)
                {
                    HPFilter.HPSwitchFilter((HPFilter.HPFreq)value);
                }
                _HPFrequency = value;
            }
        }

        /// <summary>
        /// Passed to Acquisition at first start. It also decides whether InitStartRealtime opens an
        /// NBT document.
        /// </summary>
        public bool WriteDiskCache { get; set; }

        public ushort BufferSampleMs
        {
            get
            {
                return bufferSampleMs;
            }
            set
            {
                bufferSampleMs = value;
            }
        }

        /// <summary>
        /// Ottiene i campioni per 1millisecondo
        /// </summary>
        private float SamplesIn1ms
        {
            get
            {
                return _acq.SamplesIn1ms;
            }
        }

        /// <summary>
        /// Se True acquisizione non attiva.
        /// </summary>
        public bool IsStop
        {
            get
            {
                return _stop;
            }
        }

        private void StopSearch()
        {
            // After asking the retry task to stop, polls every 100 ms until it ends.
            if (TaskRepeat.IsRunning)
            {
                TaskRepeat.Stop();
                var dt = DateTime.Now;
                while (TaskRepeat.IsRunning)
                {
                    // The wait lasts up to 5 s per second of timer. With a timer of 0 it gives up
                    // after the first sleep.
                    if ((DateTime.Now - dt).TotalSeconds > _openTimerInSecond * 5)
                    {
                        //exit from while
                        _logger.Warn("time out on stop task search");
                        return;
                    }
                    System.Threading.Thread.Sleep(ELECTRODE_HISTERESYS_MS);
                }
            }
        }

        public bool Close()
        {
            // Throws rather than returning false when no device was ever assigned.
            if (HdPlus == null)
            {
                throw new ApplicationException("Nothing to Close, HDPlus is not assigned.");
            }

            StopSearch();

            var result = true;
            // While acquisition runs, Close only requests a stop and returns true. The disconnect
            // and OnCloseEvent come from the Close call that Run makes after stopping.
            if (IsStop == false)
            {
                _callFromClose = true;
                Stop(false);
            }
            else
            {
                // A device that is not connected is reported both as a false return and through
                // OnCloseEvent(false).
                if (HdPlus.IsConnect())
                {
                    if (HdPlus.Device != null)
                    {
                        HdPlus.Device.OnSlowGetSampleEvent -= Device_OnSlowGetSampleEvent;
                        HdPlus.Device.OnFastGetSampleEvent -= Device_OnFastGetSampleEvent;
                    }

                    HdPlus.Disconnect();
                }
                else
                {
                    result = false;
                }
                OnClose(result);
            }
            return result;
        }

        /// <summary>
        /// Metodo locale.
        /// Si connette con la scheda l'invio del comando di apertura
        /// o ° perchè la scheda è gia acceasa 
        /// o perche la scheda si accende ala prima connessione.
        /// </summary>
        /// <param name="device"></param>
        private bool _Open(IHDplus device, bool async, bool force)
        {
            _logger.Info(BEGIN);
            if (device == null)
            {
                throw new ApplicationException("device cannot be null");
            }

            // A previous connection is marked stopped and dropped before any new attempt, even
            // when it is the same device.
            if (HdPlus != null && HdPlus.IsConnect())
            {
                _stop = true;
                HdPlus.Disconnect();
            }
            // A connection already in progress on this device is left alone and reported as false.
            if (device.IsInConnection())
            {
                return false;
            }

            this.HdPlus = device;
            var result = device.IsConnect();
            // Without force, an already connected device is accepted as it is, with no
            // OnOpenEvent.
            if (force == false && result)
            {
                _logger.Info(END);
                return true;
            }

            // Async mode returns false at once. The outcome arrives later through OnOpenEvent,
            // raised by the synchronous _Open that openTimer_Tick retries.
            if (async)
            {
                if (IsStarting)
                {
                    TaskRepeat.Stop();
                    while (TaskRepeat.IsRunning)
                    {
                        _logger.Warn("waiting stop openTask...");
                    }
                }

                // USB devices are retried with a zero-second period.
                if (HdPlus.TypeDevice == TypeDevice.USB)
                {
                    _openTimerInSecond = 0;
                }

                TaskRepeat.Start(new TimeSpan(0, 0, _openTimerInSecond), () => openTimer_Tick(device, false), new System.Threading.CancellationTokenSource());
                _logger.Info(END);
                return false;
            }

            // OnSearchEvent(true) announces the attempt before the blocking connect.
            OnSearch(true);
            try
            {
                if (device.TypeDevice == TypeDevice.USB || device.TypeDevice == TypeDevice.HDV50)
                {
                    //settto signalLossSource e frequenza tacca dongle UsB e  Wireless
                    device.SetDongleTTL(TTLs);
                }
                device.Connect(ConnectionTimeOutMs, this.OnlyToDongle, LiteInitialize);
                result = InitDevice(device);
            }
            catch (Exception e)
            {
                // On any failure the device is disconnected, so the next attempt starts from a
                // disconnected device.
                _logger.Warn(e);
                device.Disconnect();
                result = false;
            }
            OnOpen(result);
            _logger.Info(END);
            return result;
        }

        /// <summary>
        /// Inizializza la connessione con il dispotivo
        /// </summary>
        /// <param name="device"></param>
        public bool Open(IHDplus device, bool async, bool force)
        {
            _logger.Info(BEGIN);
            // The public entry refuses a second open while connecting, retrying or connected. The
            // internal _Open used by retries skips this check.
            if (IsStarting || HdPlus?.IsConnect() == true)
            {
                throw new System.ApplicationException("Already in searching device or already open.");
            }

            return _Open(device, async, force);
        }

        private void openTimer_Tick(IHDplus device, bool startRT)
        {
            // Runs on each TaskRepeat tick. _isOnError is passed as force, so after one failed
            // attempt every later attempt forces a full reconnect even if the device reports
            // connected.
            bool opened = false;
            try
            {
                if (startRT == false)
                {
                    opened = _Open(device, false, _isOnError);
                }
                else
                {
                    opened = _Start(device, false, _isOnError);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            // On failure the task keeps running and tries again on its next tick. Only success
            // stops it and clears the error, which also ends Run's dummy-sample mode.
            if (opened == false)
            {
                _isOnError = true;
                return;
            }

            TaskRepeat.Stop();

            _isOnError = false;
        }

        private void FiltersInitialize()
        {
            // Filter state depends on channel count and rate, so it is rebuilt at first start and
            // when a reconnect changes the channel count.
            HPFilter.HPinit((short)ChannelCount, SampleResolution);
            HPFilter.HPSwitchFilter((HPFilter.HPFreq)HPFrequency);
            // Enum.Parse maps ACFreq to ACFilter.ACFreq by member name, so the two enums must
            // share names.
            ACFilter.ACinit((short)ChannelCount, (ACFilter.ACFreq)Enum.Parse(typeof(ACFilter.ACFreq), ACFrequency.ToString()), SampleResolution);
        }

        /// <summary>
        /// Attivazione della modalità REALTIME
        /// </summary>
        /// <param name="device"></param>
        private bool _Start(IHDplus device, bool async, bool force)
        {
            _logger.Info(BEGIN);
            if (device == null)
            {
                throw new ApplicationException("HDPlus is not assigned.");
            }

            // As in _Open, async mode returns false immediately, and the retried synchronous
            // _Start reports through OnStartEvent.
            if (async)
            {
                if (IsStarting)
                {
                    TaskRepeat.Stop();
                    // This waits on IsStarting, which also stays true while a synchronous
                    // connection is in progress.
                    while (IsStarting)
                    {
                        _logger.Warn("waiting stop opening device task...");
                        System.Threading.Thread.Sleep(ELECTRODE_HISTERESYS_MS);
                    }
                }

                if (device.TypeDevice == TypeDevice.USB)
                {
                    _openTimerInSecond = 0;
                }

                TaskRepeat.Start(new TimeSpan(0, 0, _openTimerInSecond), () => openTimer_Tick(device, true), new System.Threading.CancellationTokenSource());
                _logger.Info(END);
                return false;
            }

            HdPlus = device;
            var result = false;
            try
            {
                // A device still connected after a read timeout is disconnected so the open below
                // reconnects it.
                if (HdPlus.IsConnect() && IsOnError)
                {
                    _logger.Info("HDplus is connect but in error, starting disconnect procedures.");
                    HdPlus.Disconnect();
                }
                // Opens only when needed. Once the synchronous _Open attempts a connection, it
                // raises its own OnOpenEvent.
                if (HdPlus.IsConnect() == false && _Open(HdPlus, false, force) == false)
                {
                    throw new ApplicationException("Unable to Open");
                }

                //attiva real-time
                if (this.HdPlus.TypeDevice == TypeDevice.USB || this.HdPlus.TypeDevice == TypeDevice.T04)
                {
                    ((IDeviceHDV2)this.HdPlus.Device).SetRealtimeMode(((IDeviceHDV2)this.HdPlus.Device).RealtimeMode);
                }
                // result comes from the device start; the session setup below runs whatever it
                // returns.
                result = HdPlus.Device.Start();
                // Only the first start after Stop builds a new session. Reconnects keep the
                // buffers, counters and NBT writer, so the sample index continues.
                if (_firstStartRT)
                {
                    ChannelCount = HdPlus.Device.ChannelsCount.Value;
                    InitStartRealtime(HdPlus.Device.SampleResolution.Value);
                    _firstStartRT = false;
                }
                else
                {
                    // Restores the session's rate after a reconnect: SamplesIn1ms 0.5 times 1000
                    // gives 500 samples/s.
                    if (_acq.SamplesIn1ms * 1000 != HdPlus.Device.SampleResolution.Value)
                    {
                        HdPlus.Device.SetSampleResolution((ushort)(_acq.SamplesIn1ms * 1000));
                    }
                    if (ChannelCount != HdPlus.Device.ChannelsCount.Value)
                    {
                        _logger.Info("Changed channel count:{0} on reconnect:{1}", ChannelCount, HdPlus.Device.ChannelsCount.Value);
                        ChannelCount = HdPlus.Device.ChannelsCount.Value;
                        FiltersInitialize();
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                // Stops the device without disconnecting it. OnStartEvent(false) follows.
                HdPlus.Device?.Stop(false, false);
                _logger.Warn(ex);
            }
            OnStart(result);
            _logger.Debug(END);
            return result;
        }

        public bool Start(IHDplus device, bool async, bool force)
        {
            _logger.Info(BEGIN);
            // A start is allowed while acquisition runs only when it is in error. This is how
            // Run's timeout path restarts the device.
            if (IsStarting || (IsStop == false && IsOnError == false))
            {
                throw new System.ApplicationException("Already in searching device or already start.");
            }

            return _Start(device, async, force);
        }

        public void Run()
        {
            // Each call either finishes a pending stop or reads and processes one batch. The host
            // must keep calling it for acquisition to progress.
            List<RawSample> samples = null;
            var devStatus = false;
            if (_stop)
            {
                // With _firstStartRT still true there is no session to finish: either Start never
                // ran or this stop was already handled.
                if (_firstStartRT)
                {
                    if (HdPlus == null || !HdPlus.IsInConnection())
                    {
                        _logger.Trace("run exits, you have not called Start() and HdPlus isn't connected or in stop mode have called Run");
                    }
                    return;
                }
                try
                {
                    if (HdPlus.IsConnect() && HdPlus.Device.Mode == MODE.StartRealtime)
                    {
                        HdPlus.Device.Stop(false, false);
                    }
                    // Saves the last, partial NBT document under a name built from the total
                    // sample count.
                    if (_acq.EnableWriter)
                    {
                        CloseNBTdoc(_acq.NbtSamples_count, _iasamples, _writer);
                    }
                    OnStop(true);
                }
                catch (Exception e)
                {
                    _logger.Warn(e);
                    OnStop(false);
                    HdPlus?.Dispose();
                }
                // Marks the session finished, so a later Start builds a new one and later stopped
                // Runs return early.
                _firstStartRT = true;

                _logger.Trace("_callFromClose:" + _callFromClose);
                _logger.Trace("_callFromShutDown:" + _callFromShutDown);
                _logger.Trace("_callFromDispose:" + _callFromDispose);
                // Deferred calls run in the order Close, ShutDown, Dispose. Each now sees IsStop
                // true and completes its work instead of deferring again.
                if (_callFromClose)
                {
                    _callFromClose = false;
                    Close();
                }
                if (_callFromShutDown)
                {
                    _callFromShutDown = false;
                    ShutDown();
                }
                if (_callFromDispose)
                {
                    _callFromDispose = false;
                    this.Dispose();
                }
            }
            else
            {
                if (_isOnError == false)
                {
                    // The first read after openTimer_Tick cleared _isOnError ends the reconnect
                    // phase.
                    if (_acq.IsOnReconnect)
                    {
                        _logger.Debug("End OnReconnect (device is connected)");
                        _acq.IsOnReconnect = false;
                    }
                    try
                    {
                        devStatus = HdPlus.Device.GetSamples(out samples);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex);
                    }
                }
                else //_isOnError == true
                {
                    // While in error, dummy samples keep the sample index in step with the clock.
                    // At 0.5 samples/ms, 10000 ms since start and 4900 samples so far give 100
                    // dummy samples.
                    var asample = (ushort)((DateTime.Now - _acq.StartRTDateTime).TotalMilliseconds * SamplesIn1ms - _iasamples);
                    samples = _acq.DummmySampleProducer.GetRTSample(_iasamples, asample);
                    devStatus = true;
                }

                var dateTimeOn1 = DateTime.Now;
                var count = samples == null ? 0 : samples.Count;
                // Warns when a batch holds far more samples than the time since the last good read
                // explains. At 0.5 samples/ms, 30 ms predicts 15 samples, plus a margin of 50, so
                // a batch above 65 triggers it. The check is skipped while _count is 0.
                var buffer = SamplesIn1ms * 100; //circa 100ms
                var previsionOfNumOfCampioniRx = (int)((dateTimeOn1 - _acq.LastSuccesfullRead).TotalMilliseconds * SamplesIn1ms);
                if (_count != 0 && (previsionOfNumOfCampioniRx + buffer) < count)
                {
                    _logger.Warn("Samples too big respect time elapsed:previsionOfNumOfCampioniRx+buffer=" + (previsionOfNumOfCampioniRx + buffer) + " < Count=" + count);
                }

                // Only a non-empty, successful read resets the timeout clock. Empty or failed
                // reads count toward REALTIME_READ_TIMEOUT_MS.
                if (samples != null && count != 0 && devStatus != false)
                {
                    _acq.LastSuccesfullRead = dateTimeOn1;
                }
                else
                {
                    //SYSTEM IS LAGGING SINCE MORE THEN 1 SEC 
                    if ((dateTimeOn1 - _acq.LastSuccesfullRead).TotalMilliseconds > REALTIME_READ_TIMEOUT_MS)
                    {
                        // After more than 1000 ms without data the device is treated as lost.
                        // Error mode switches Run to dummy samples, the device is closed, and an
                        // async forced Start retries it in the background.
                        _logger.Error("Campioni == null, device has problems, lost connection? too far?");
                        _isOnError = true;

                        try
                        {
                            HdPlus.Disconnect();
                            OnClose(true);
                            // Start accepts this call because _isOnError is now true. If a retry
                            // task is already running, Start throws, and the catch leaves the
                            // reconnect flag off.
                            this.Start(HdPlus, true, true);
                        }
                        catch (Exception ex)
                        {
                            _logger.Error(ex);
                            _acq.IsOnReconnect = false;
                            return;
                        }

                        _logger.Debug("Start OnReconnect procedure");
                        _acq.IsOnReconnect = true;
                    }
                    else
                    {
                        if (_count == 0)
                        {
                            _logger.Trace("Waiting start of real-time or last successfully read samples are expired after " + (dateTimeOn1 - _acq.LastSuccesfullRead).TotalMilliseconds + "ms of wait, retry");
                        }
                    }
                    return;
                }

                // The channel-count check looks only at the first sample and applies its result to
                // the whole batch.
                bool fixLenghtSample = false;
                if (count > 0)
                {
                    if (samples.First().Channels.Length != ChannelCount)
                    {
                        fixLenghtSample = true;
                        _logger.Trace("Samples lenght != ChannelCount");
                    }
                }

                for (ushort i = 0; i < count; i++)
                {
                    var item = samples[i];
                    if (fixLenghtSample)
                    {
                        // ho ricevuto un tipo di dato che ha un numero di canali diverso da quelo impostato, tronco o espando l'array
                        int[] channels = item.Channels;
                        // Array.Resize truncates extra channels or pads missing ones with zeros:
                        // 12 received into 8 keeps the first 8, and 4 received gets four zero
                        // channels.
                        Array.Resize(ref channels, ChannelCount);
                        item = new RawSample(item.Index, channels, item.LeadInfo, item.PaceMaker, item.QRS, item.BatteryPercent, item.ImpedanceInfo, item.ButtonPressed, item.Type);
                    }

                    var leadInfo = item.LeadInfo;
                    if (PrePocessLeadFail)
                    {
                        leadInfo = Tools.PreProcessFrontEndLeadFail(item.LeadInfo);
                    }
                    // The mask is registered with the debounce before the channel-fail flags are
                    // read back from it.
                    _electrodeFail.RegisterElectrodeFailMask(leadInfo);
                    var chFails = _electrodeFail.ConvertToChFail();
                    if (item.Type == SAMPLE_TYPE.LostSequence || item.Type == SAMPLE_TYPE.ErrorHash)
                    {
                        // The first lost or corrupted packet is reported at once and later ones at
                        // most once a second, each report carrying the running count. Value is
                        // read only when the count was already nonzero, which means an earlier
                        // report has set it.
                        if (_lostingNumPackets++ == 0 || (DateTime.Now - _lastNotifyLostAndError.Value).TotalSeconds > 1)
                        {
                            if (item.Type == SAMPLE_TYPE.LostSequence)
                            {
                                OnLost(_lostingNumPackets, item.Index);
                            }
                            else
                            {
                                OnError(_lostingNumPackets, item.Index);
                            }
                            _lastNotifyLostAndError = DateTime.Now;
                        }
                        //disabilita il plot?
                        chFails = CHANNEL_DEVICE.ALL_CHANNEL;
                    }
                    else
                    {
                        _lostingNumPackets = 0;
                        _lastNotifyLostAndError = null;
                    }

                    // The HP filter may rewrite both the channel-fail flags and the pacemaker
                    // flag, so they go by ref and are read back after filtering.
                    var pmFlags = item.PaceMaker.IsPM;
                    var chFlg = (short)chFails;
                    var ch = ParseFilterBase(item.Channels, ref chFlg, ref pmFlags);
                    chFails = (CHANNEL_DEVICE)((ushort)chFlg);

                    // ParseFlags sees the raw sample's flags together with the electrode state
                    // just registered above.
                    ParseFlags(item);

                    #region SAVE ON DISK

                    LeadSample sample = new LeadSample(_iasamples, ch, ElectrodeFailHisteresys.ConvertToLead(chFails, ChannelCount), pmFlags, item.QRS, item.BatteryPercent, item.ButtonPressed, item.Type);
                    _iasamples++;
                    // On wrap, the write index and the start of the next chunk both return to 0.
                    if (_count >= _acq.Asamples_count)
                    {
                        _count = 0;
                        _acq.LastCallSamples = 0;
                    }
                    _asamples[_count++] = sample;

                    // A chunk is emitted each time the write index reaches a multiple of
                    // FilterBufferSize. With a size of 15, slots 0-14 go out when _count reaches
                    // 15, then slots 15-29 at 30.
                    if ((_count % _acq.FilterBufferSize) == 0)
                    {
                        LeadSample[] parz = new LeadSample[_acq.FilterBufferSize];
                        //chiamata per le acquisizioni
                        ushort ptr = 0;
                        for (ushort j = _acq.LastCallSamples; j < _count; j++)
                        {
                            parz[ptr++] = _asamples[j];
                        }
                        OnSamples(parz);
                        if (_acq.EnableWriter)
                        {
                            // _writer goes by ref because WriteStream replaces it whenever it
                            // saves a file.
                            WriteStream(parz, ref _writer, _acq.NbtSamples_count, _iasamples);
                        }
                        _acq.LastCallSamples = _count;
                    }
                    #endregion
                }
            }
        }

        private static NbtDocument OpenNBTdoc()
        {
            // Each document's root compound is named after SAMPLEN_TAG.ECG.
            return new NbtDocument(new TagCompound(SAMPLEN_TAG.ECG.ToString()));
        }

        /// <summary>
        /// This overload saves with START_COUNTER as the first part of the file name.
        /// </summary>
        private static void CloseNBTdoc(NbtDocument doc, int iasamples)
        {
            CloseNBTdoc((ushort)START_COUNTER, iasamples, doc);
        }

        private static void CloseNBTdoc(ushort limitCounter, int iCounter, NbtDocument doc)
        {
            // Nothing is written for index 0, so the empty document WriteStream swaps out at the
            // first sample never reaches disk.
            if (iCounter == 0)
            {
                return;
            }

            if (!Directory.Exists(Instance.DiskCachePathUri.AbsolutePath))
            {
                Directory.CreateDirectory(Instance.DiskCachePathUri.AbsolutePath);
            }
            // The name is both counters as eight-digit numbers, e.g. 1000 and 2000 give
            // 00001000_00002000.nbt.
            using (var f = new FileStream(Path.Combine(Instance.DiskCachePathUri.AbsolutePath,
                $"{limitCounter:00000000}" + "_" + $"{iCounter:00000000}" + ".nbt"), FileMode.OpenOrCreate))
            {
                doc.Save(f);
            }
        }

        private static void DeleteNBTdoc()
        {
            // Reads the path from the static Instance. A missing folder means there is nothing to
            // delete.
            if (Instance.DiskCachePathUri == null || !Directory.Exists(Instance.DiskCachePathUri.AbsolutePath))
            {
                return;
            }

            var di = new DirectoryInfo(Instance.DiskCachePathUri.AbsolutePath);
            // A file error is logged and ends the loop, leaving the remaining files in place.
            try
            {
                foreach (var item in di.GetFiles("*.nbt"))
                {
                    item.Delete();
                }
            }
            catch (IOException e)
            {
                _logger.Warn(e);
            }
            catch (UnauthorizedAccessException e2)
            {
                _logger.Warn(e2);
            }
        }

        private short[] ParseFilterBase(int[] sample, ref short ch_flags, ref bool pm_flag)
        {
            // The HP filter writes its output into result, then the AC filter works on result in
            // place, so the output always has ChannelCount values.
            var result = new short[this.ChannelCount];
            short newFlags; bool newPmFlag;

            HPFilter.HPfilter(sample, ch_flags, pm_flag, result, out newFlags, out newPmFlag);
            ACFilter.ACfilter(result, result);

            pm_flag = newPmFlag;
            ch_flags = newFlags;

            return result;
        }

        public void Stop(bool inSync = false)
        {
            StopSearch();

            if (HdPlus == null)
            {
                throw new ApplicationException("Nothing to Stop");
            }

            // Stopping an idle device still sets _stop and raises OnStopEvent(false). The real
            // device stop, NBT save and OnStopEvent(true) happen in the next Run.
            if (HdPlus.Device?.Mode != MODE.StartRealtime)
            {
                OnStop(false);
                _logger.Trace("Already Stopped");
            }
            _stop = true;

            //if in SYNC chiamata sulla onSample
            if (inSync)
            {
                // inSync finishes the stop on the caller's thread instead of waiting for the
                // host's next Run.
                Run();
            }
        }

        static internal string SerializeToString<T>(T obj)
        {
            var str = string.Empty;
            System.Xml.Serialization.XmlSerializer _soapf = new System.Xml.Serialization.XmlSerializer(typeof(T));
            int targetIx;

            using (StringWriter dataStream = new StringWriter())
            {
                _soapf.Serialize(dataStream, obj);
                str = dataStream.ToString();
            }

            // Removes everything through the first \"> in the text, then the last 20 characters,
            // which the code treats as the closing root tag. If no \"> is found, IndexOf gives -1
            // and only the first character is removed.
            targetIx = str.IndexOf("\">");
            str = str.Remove(0, targetIx + 2);

            //xml parse closing tag
            str = str.Remove(str.Length - 20, 20);

            return str;
        }

        #region WRITER

        private static void WriteStream(LeadSample[] samples, ref NbtDocument doc, ushort limit_count, int iasamples)
        {
            // iCounter starts at the running index of the chunk's first sample: when _iasamples is
            // 1000 after a chunk of 15, it starts at 985.
            int iCounter = iasamples - samples.Length;
            foreach (var lsample in samples)
            {
                // At each multiple of limit_count the current document is saved and replaced, so a
                // file holds limit_count entries named by their 1-based index. With 1000, entries
                // 1-1000 are saved as 00001000_00001000.nbt when index 1000 arrives. At index 0
                // CloseNBTdoc saves nothing, so the first document is simply replaced.
                if (iCounter % limit_count == 0)
                {
                    CloseNBTdoc(limit_count, iCounter, doc);
                    doc = OpenNBTdoc();
                }

                var ch = Array.ConvertAll(lsample.Samples, i => (int)i);
                TagDictionary dict = new TagDictionary();
                dict.Add(SAMPLEN_TAG.IDX.ToString(), lsample.Index);
                dict.Add(SAMPLEN_TAG.SMP.ToString(), ch);

                doc.DocumentRoot.Value.Add(new TagCompound((++iCounter).ToString(), dict));
            }
        }

        #endregion

        private void OnStart(bool result)
        {
            OnStartEvent?.Invoke(this, new BoolEventArgs(result));
        }
        private void OnStop(bool result)
        {
            OnStopEvent?.Invoke(this, new BoolEventArgs(result));
        }

        private void OnLeadInfo(int indexMs, LEAD_INFO leadInfo)
        {
            OnLeadInfoEvent?.Invoke(this, new LeadInfoEventArgs(indexMs, leadInfo));
        }

        private void OnPaceMaker(bool value, int indexMs)
        {
            OnPaceMakerEvent?.Invoke(this, new PaceMakerEventArgs(value, indexMs));
        }
        private void OnBattery(ushort value)
        {
            OnBatteryEvent?.Invoke(this, new BatteryEventArgs(value));
        }

        private void OnQrs(bool value, int indexMs)
        {
            OnQrsEvent?.Invoke(this, new QrsEventArgs(value, indexMs));
        }

        private void OnButton(ButtonEventArgs.BUTTON value)
        {
            OnButtonEvent?.Invoke(this, new ButtonEventArgs(value));
        }

        private void OnLost(int value, int indexMs)
        {
            // Lost and corrupted packets share OnLostEvent and differ only by TYPE.
            OnLostEvent?.Invoke(this, new LostEventArgs(LostEventArgs.TYPE.LOST, value, indexMs));
        }
        private void OnError(int value, int indexMs)
        {
            OnLostEvent?.Invoke(this, new LostEventArgs(LostEventArgs.TYPE.ERROR, value, indexMs));
        }

        private void OnClose(bool result)
        {
            OnCloseEvent?.Invoke(this, new BoolEventArgs(result));
        }
        private void OnSearch(bool result)
        {
            OnSearchEvent?.Invoke(this, new BoolEventArgs(result));
        }
        private void OnOpen(bool result)
        {
            OnOpenEvent?.Invoke(this, new BoolEventArgs(result));
        }

        private void OnSamples(LeadSample[] samples)
        {
            OnSamplesEvent?.Invoke(this, new SamplesEventArgs(samples));
        }

        #region FLAGS

        private void ParseFlags(RawSample sample)
        {
            if (sample.PaceMaker.IsPM)
            {
                OnPaceMaker(true, sample.Index);
            }
            if (sample.QRS)
            {
                OnQrs(true, sample.Index);
            }
            // On a debounced change, the sample's electrode mask is replaced by the debounced one
            // before OnLeadInfoEvent reports it.
            if (_electrodeFail.MaskIsChanged)
            {
                var leadinfo = sample.LeadInfo;
                leadinfo.SetElecrodeMask(_electrodeFail.GetDebouncedEFMask());
                sample.SetLeadInfo(leadinfo);
                OnLeadInfo(sample.Index, sample.LeadInfo);

            }
            if (_electrodeFail.GetDebouncedEFMask() == ELECTRODE.NOISE_CLEAR)
            {
                ++_countGoodSampleSeq;
            }
            else
            {
                _countGoodSampleSeq = 0;
                ++_countLeadFail;
            }
            // Battery events fire only when the level changes.
            if (_batteryPercentage != sample.BatteryPercent)
            {
                OnBattery(sample.BatteryPercent);
                _batteryPercentage = sample.BatteryPercent;
            }
            // The button value is cast through byte into the event's own enum, so the two enums
            // must share numeric values.
            if (sample.ButtonPressed != BUTTON.NONE)
            {
                OnButton((ButtonEventArgs.BUTTON)(byte)sample.ButtonPressed);
            }
        }
        #endregion

        #region IDisposable Support
        public void Dispose()
        {
            _logger.Debug(BEGIN);

            StopSearch();

            // If acquisition is running, the release is deferred: ShutDown only requests a stop.
            // The Dispose call that Run makes afterwards finds IsStop true and reaches the release
            // below.
            if (IsStop == false)
            {
                _callFromDispose = true;
            }
            ShutDown();

            if (!_callFromDispose)
            {
                // Releases the device and clears the singleton reference.
                HdPlus?.Dispose();
                HdPlus = null;
                Instance = null;
            }
        }
        #endregion
    }
}
