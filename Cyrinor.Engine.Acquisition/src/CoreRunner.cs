/*
 * Calls the shared Core's Run method repeatedly on a dedicated background thread, sleeping between
 * calls for a period that adapts to how fast samples arrive. Start takes the initial period from
 * Core's notify interval, subscribes to Core's fast and slow sample events and launches the
 * thread. Stop asks the loop to end, waits briefly for it to confirm, then unsubscribes. Two
 * static flags coordinate the threads: one requests the stop and the other is set by the loop once
 * it has exited.
 */
using Cyrinor.HDplus.Manager.Device;
using NLog;
using System;
using System.Threading;
using System.Threading.Tasks;


namespace Cyrinor.Engine.Acquisition
{
    public class CoreRunner
    {
        /// <summary>
        /// Assigned by the static constructor, so it exists before any other member is used.
        /// </summary>
        public static CoreRunner Instance { get; private set; }




        private const int SLEEP_TIMEOUT_MS = 1000;
        private const int STOP_TIMEOUT_MS = 1_000;
        private const int LOOP_TIME_MS = 100;
        private static Thread _coreRunnerThread = null;


        private static ushort _sleepTimeInMs = 30;

        /// <summary>
        /// logger
        /// </summary>
        private static Logger _logger = LogManager.GetCurrentClassLogger();



        /// <summary>
        /// The loop reads this stop request, and the next flag is the loop's confirmation that it
        /// has exited. Both start true, so IsStop reports true before any start, and a stop issued
        /// before any start returns at once.
        /// </summary>
        private static bool _stopCoreRunnerThread = true;

        private static bool _stopReallyCoreRunnerThread = true;



        static CoreRunner()
        {
            Create();
        }

        private static void Create()
        {
            if (Instance != null) throw new ApplicationException("Instance is not Disposed");

            Instance = new CoreRunner();
        }

        #region Start/Stop CoreRunner
        private void StartCoreRunnerThread()
        {
            _logger.Info("startCoreRunnerThread");
            // A running loop is asked to stop before the flags are reset and a new thread is
            // created.
            if (_coreRunnerThread != null && _coreRunnerThread.IsAlive)
            {
                _logger.Error("CoreRunnerThread is alredy live");
                stopCoreRunnerThread();
            }

            _stopCoreRunnerThread = false;
            _stopReallyCoreRunnerThread = false;
            _coreRunnerThread = new Thread(RunCoreRunnerThread);
            _coreRunnerThread.Name = "CoreRunnerThread";
            _coreRunnerThread.Priority = ThreadPriority.Normal;
            _coreRunnerThread.IsBackground = true;
            _coreRunnerThread.Start();
        }


        private void stopCoreRunnerThread()
        {
            _stopCoreRunnerThread = true;
            int waitCnt = 0;

            // This polls every LOOP_TIME_MS until the loop confirms exit, for up to STOP_TIMEOUT_MS
            // (about 10 polls).
            while (_stopReallyCoreRunnerThread == false)
            {
                if (!_coreRunnerThread.IsAlive) break;
                if (waitCnt >= STOP_TIMEOUT_MS && _coreRunnerThread.IsAlive)
                {
                    // The thread cannot be aborted on .NET; it ends after its current Run.
                    _logger.Warn("Not stopped in time " + _coreRunnerThread.Name);
                    break;
                }

                waitCnt += LOOP_TIME_MS;
                Task.Delay(LOOP_TIME_MS).Wait();
            }
        }
        #endregion Start/Stop CoreRunner



        private void RunCoreRunnerThread()
        {
            while (!_stopCoreRunnerThread)
            {
                Core.Instance.Run();
                // _sleepTimeInMs is read again on every pass, so adjustments made by the sample
                // event handlers take effect from the next iteration.
                Thread.Sleep(_sleepTimeInMs);
            }
            _stopReallyCoreRunnerThread = true;
        }


        public void Start()
        {
            if (Core.Instance == null) throw new ApplicationException("Core.Instance cannot be null");

            _sleepTimeInMs = Core.Instance.NotifySampleMs;
            // At a sample resolution of 1000 the initial period is halved, e.g. a 20 ms notify
            // interval gives a 10 ms sleep.
            if(Core.Instance.HdPlus.Device.SampleResolution == 1000)
            {
                _sleepTimeInMs /= 2;
            }

            Core.Instance.OnFastGetSampleEvent += Instance_OnFastGetSampleEvent;
            Core.Instance.OnSlowGetSampleEvent += Instance_OnSlowGetSampleEvent;
            StartCoreRunnerThread();

        }
        public bool IsStop
        {
            get
            {
                if (_stopReallyCoreRunnerThread)
                    return true;
                return false;
            }
        }

        public void Stop()
        {
            stopCoreRunnerThread();
            Core.Instance.OnFastGetSampleEvent -= Instance_OnFastGetSampleEvent;
            Core.Instance.OnSlowGetSampleEvent -= Instance_OnSlowGetSampleEvent;
        }

        void Instance_OnSlowGetSampleEvent(object sender, GenericEventArgs e)
        {
            // Each slow-delivery event shortens the sleep by 1 ms, down to a floor of 5 ms, so Run
            // is called more often.
            if (_sleepTimeInMs > 5)
            {
                _sleepTimeInMs--;
                _logger.Trace("_sleepTimeInMs=" + _sleepTimeInMs);
            }
        }
        void Instance_OnFastGetSampleEvent(object sender, GenericEventArgs e)
        {

            // Each fast-delivery event lengthens the sleep by 1 ms, up to 30 ms. A start value
            // already above 30 is not raised any further.
            if (_sleepTimeInMs < 30)
            {
                _sleepTimeInMs++;
                _logger.Trace("_sleepTimeInMs=" + _sleepTimeInMs);
            }
        }
    }
}
