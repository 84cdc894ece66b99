/*
 * Drives ECG acquisition on a worker thread: it starts the device, pulls raw samples in a loop,
 * enqueues them into the view's shared row buffer and signals the filter through waitHandleFilter.
 * Beat reads a live device and lets the device's slow and fast sample events tune its pause;
 * BeatVirtual is timer-paced with an interval taken straight from settings. Both wait about four
 * seconds for UI components, and they leave the loop when stop is raised from outside, on a read
 * or start error, or once the filtered count reaches HeartTimeAuto. They then stop the device,
 * power it off if shutdown was requested, and post StopAll to the main thread. stopReally is
 * raised last, so StopReally tells a poller the run has fully ended.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using Cyrinor.HDplus.Manager;
using Cyrinor.Localization;

using Cyrinor.views;

using NLog;
using Xamarin.Forms;

using static Cyrinor.Localization.ResourceLocalizer;
using static Cyrinor.Enumeration;

namespace Cyrinor
{
    [System.Reflection.Obfuscation(Exclude = true, Feature = "all")]
    public class Heart
    {
        private static NLog.Logger myLogger = LogManager.GetLogger("default");

        private const string CLASS_NAME = "Heart";

        /// <summary>
        /// Beat reports a lost connection once reads have failed for longer than this, counted from
        /// the last successful read.
        /// </summary>
        private const ushort REALTIME_READ_TIMEOUT_MS = 1000;

        /// <summary>
        /// private objects
        /// </summary>
        private static MainFormView ma;
        /// <summary>
        /// The same queue as ma.BufSampleRow; every enqueue here holds a lock on it because the
        /// queue is shared through the view.
        /// </summary>
        private Queue<HDplus.Manager.Sample.RawSample> sample;

        private static string fileHeartBeatSamples = string.Empty;
        private static string fileHeartBeatFlags = string.Empty;
        private static string pathHeartBeat = string.Empty;

        private bool _alredyBindSlowFastEvent = false;

        /// <summary>
        /// Holds no state of its own: it reads and writes the device manager kept on the shared
        /// view.
        /// </summary>
        public IHDplus HDplus { get => ma.HdPlus; private set => ma.HdPlus = value; }

        /// <summary>
        /// Beat's pause between reads, in ms, starting from the settings value; while
        /// _changeSleepTime is true each device event steps it by 1 ms, decreasing only while above
        /// 5 and increasing only while below 30.
        /// </summary>
        private int _threadHeartSleep = 0;

        /* used to disable automatic filter bufferization speed in to be used
         *  in an external thread without user interaction
         */
        private bool _changeSleepTime = true;

        /// <summary>
        /// public objects
        /// </summary>


        public bool stop = false;
        private bool stopReally = false;
        private bool isOnError = false;
        private bool shoutDown = false;

        public bool playAuto = false;
        public bool playRev = false;
        public bool forceAcquisition = false;

        public bool automatically = false;

        /// <summary>
        /// public properties
        /// </summary>

        public bool ShoutDown
        {
            // Only true has an effect: it raises shoutDown and stop together, so the loop ends and
            // the device is powered off; assigning false changes nothing.
            set
            {
                if (value)
                {
                    this.shoutDown = value;
                    this.stop = value;
                }
            }
        }
        public string FileHeartBeatSamples
        {
            set { fileHeartBeatSamples = value; }
        }

        public string FileHeartBeatFlags
        {
            set { fileHeartBeatFlags = value; }
        }
        public string PathHeartBeat
        {
            set { pathHeartBeat = value; }
        }
        /// <summary>
        /// Beat and BeatVirtual clear this flag on entry, so setting it matters only during a run,
        /// where it reaches StopAll as the error flag.
        /// </summary>
        public bool IsOnError
        {
            set { this.isOnError = value; }
        }

        public bool StopReally
        {
            get { return this.stopReally; }
        }

        #region Instance

        /// <summary>
        /// Costruttore
        /// </summary>
        /// <param name="MainFormView">oggetto MainForm</param>
        public Heart(MainFormView MainFormView)
        {
            // The view is static, so each new Heart replaces the view used by every instance.
            Heart.ma = MainFormView;

            // All three view buffers are cleared before the row buffer is taken as the sample
            // queue.
            this.ResetQueues();

            this.sample = ma.BufSampleRow;

            if (!_alredyBindSlowFastEvent)
            {
                _alredyBindSlowFastEvent = true;
                HDplus.Device.OnFastGetSampleEvent += Device_OnFastGetSampleEvent;
                HDplus.Device.OnSlowGetSampleEvent += Device_OnSlowGetSampleEvent;
            }
        }

        private void ResetQueues()
        {
            ma.BufSampleACHP.Clear();
            ma.BufSample10s.Clear();
            ma.BufSampleRow.Clear();
        }

        #endregion

        #region 10''/AUTO

        /// <summary>
        /// Blocks until stop is raised. Each pass reads one batch, enqueues it, signals the filter,
        /// sleeps, and applies the automatic stop rules.
        /// </summary>
        public void Beat()
        {
            this.stop = false;
            this.stopReally = false;
            this.isOnError = false;
            this.playAuto = false;
            this.playRev = false;
            this.forceAcquisition = false;
            // Counts samples enqueued during this run across all batches; with bufferCounter it
            // decides when the filter is signalled.
            int waitForBonate = 0;
            this.ResetQueues();

            int buffSampleSize;
            short bufferCounter = 0;

            // An automatic exam sets playAuto, so the loop stops by itself once enough good
            // samples are filtered.
            if (ma.automaticBool)
            {
                playAuto = true;
            }
            stopReally = false;


            /* 'ma' objects initialization */
            {
                //wait for displayEcg component..
                DateTime startWait = DateTime.Now;
                // Polls every 500 ms; after more than 4 seconds without a ready display of
                // non-zero width, both stop flags are raised and the method returns without
                // starting the device.
                while (!ma.DisplayEcg.IsReady || ma.DisplayEcg.Width <= 0)
                {
                    myLogger.Trace("Wait for displayEcg component..");
                    Thread.Sleep(500);
                    TimeSpan span = (DateTime.Now - startWait);
                    if (span.TotalSeconds > 4)
                    {
                        // force stop
                        myLogger.Warn("Waited too long for DisplayEcg component.");
                        this.stop = true;
                        this.stopReally = true;
                        // The main event is raised only off the acquisition screen, while the
                        // ProgressBar timeout below raises it in every case.
                        if (SettingsCore.Screen != SCREEN.AQUISITION_SCREEN)
                        {
                            ma.LaunchOnMainThread(() => ma.MAINEvent(this, null));
                        }
                        return;
                    }
                }

                DateTime waitTime = DateTime.Now;
                //wait for ProgressBar component..
                while (!ma.ProgressBar.IsReady || ma.ProgressBar.Width <= 0)
                {
                    myLogger.Trace("Wait for ProgressBar component..");
                    Thread.Sleep(500);
                    TimeSpan span = (DateTime.Now - waitTime);
                    if (span.TotalSeconds > 4)
                    {
                        // force stop
                        myLogger.Warn("Waited too long for ProgressBar component.");
                        stop = true;
                        this.stopReally = true;
                        ma.LaunchOnMainThread(() => ma.MAINEvent(this, null));
                        return;
                    }
                }
            }

            try
            {
                //attivo l'acquisizione
                HDplus.Device.Start();
            }
            catch (HDplus.Manager.ManagerException.CommandFeatureException e)
            {
                // On any start failure stop and isOnError are set, so the loop is skipped, but
                // Stop is still sent to the device and StopAll still receives the error flag.
                Heart.myLogger.Warn(e);
                ma.ShowPopUp(LOG_LEVEL.LL_USER_ERROR, ResourceLocalizer.LocalizeString("system.thousandhertz_not_supported"));
                this.stop = true;
                this.isOnError = true;
            }
            catch (HDplus.Manager.ManagerException.CommandException e)
            {
                Heart.myLogger.Warn(e);
                ma.ShowPopUp(LOG_LEVEL.LL_USER_ERROR, ResourceLocalizer.LocalizeString("system.generic_error"));
                this.stop = true;
                this.isOnError = true;
            }
            catch (Exception e)
            {
                Heart.myLogger.Warn(e);
                ma.ShowPopUp(LOG_LEVEL.LL_USER_ERROR, ResourceLocalizer.LocalizeString("system.generic_error"));
                this.stop = true;
                this.isOnError = true;
            }

            buffSampleSize = SettingsCore.BtBufferSize;

            bufferCounter = 0;

            var dimAndTimeDisplay = SettingsCore.DimAndTimeDisplay;
            _threadHeartSleep = dimAndTimeDisplay.threadHeartSleep;

            // Example: a 20 ms pause from settings becomes 10 ms at a 1000 sample resolution, so
            // the device is drained twice as often.
            if (this.HDplus.Device.SampleResolution == 1000 && _changeSleepTime)
            {
                _threadHeartSleep /= 2; // in order to compensate higher sample rate
            }

            // Opens the read-timeout window, which is reset after every successful read.
            DateTime realtimeTime = DateTime.Now;

            ma.DatabaseExam.TimeOfAcquisition = realtimeTime;

            while (!this.stop)
            {
                // Settings are re-read on each pass, so a new filterBufferSize applies from the
                // next batch.
                dimAndTimeDisplay = SettingsCore.DimAndTimeDisplay;
                bufferCounter = (short)dimAndTimeDisplay.filterBufferSize;

                // Failed or null reads are retried after half the pause; e.g. with a 20 ms pause
                // that is up to roughly 100 retries within the 1000 ms window before the
                // lost-connection message ends the loop.
                if (!HDplus.Device.GetSamples(out var campioni) || campioni == null)
                {
                    var tspan = DateTime.Now - realtimeTime;
                    if (tspan.TotalMilliseconds > REALTIME_READ_TIMEOUT_MS)
                    {
                        myLogger.Error("Lost connection or realtime with no data (campioni == null)");
                        this.isOnError = true;
                        this.stop = true;
                        ma.ShowPopUp(LOG_LEVEL.LL_USER_ERROR, ResourceLocalizer.LocalizeString("mainformview.lost_connection"));
                        break;
                    }

                    myLogger.Trace("Wait for realtime data...retry");
                    Thread.Sleep(_threadHeartSleep / 2);
                    continue;
                }
                realtimeTime = DateTime.Now;

                buffSampleSize = campioni.Count;

                for (int j = 0; j < buffSampleSize; j++)   // elabora il buffer quando dati arrivano
                {
                    lock (sample)
                    {
                        sample.Enqueue(campioni[j]);
                        waitForBonate++;
                    }

                    // The counter carries across batches, so with a filterBufferSize of 50 the
                    // filter is signalled after the 50th, 100th and 150th samples overall,
                    // wherever batch boundaries fall.
                    if ((waitForBonate % bufferCounter) == 0)
                    {
                        ma.waitHandleFilter.Set();
                    }
                }

                // The pause may have been changed by the device events since the last pass.
                Thread.Sleep(_threadHeartSleep);
                // With forceAcquisition or playRev the total FilterCount is compared with
                // HeartTimeAuto, otherwise only FilterCountGoodSample; continue jumps to the loop
                // test, which now fails.
                if (playAuto || playRev)
                {
                    if (forceAcquisition)
                    {
                        if (ma.FilterCount >= SettingsCore.HeartTimeAuto)
                        {
                            this.stop = true;
                        }
                    }
                    else
                    {
                        if (playRev)
                        {
                            if (ma.FilterCount >= SettingsCore.HeartTimeAuto)
                            {
                                this.stop = true;
                                continue;
                            }
                        }
                        else
                        {
                            if (ma.FilterCountGoodSample >= SettingsCore.HeartTimeAuto)
                            {
                                this.stop = true;
                                continue;
                            }
                        }
                    }
                }

            }

            waitForBonate = 0;

            try
            {
                // A false return or an exception from Stop marks the run as failed, but shutdown
                // continues.
                if (!HDplus.Device.Stop(false, false))
                {
                    this.isOnError = true;
                }
            }
            catch (Exception ex)
            {
                isOnError = true;
                myLogger.Error(ex);
            }


            // The device is powered off only when a manager exists and reports a connection;
            // automatically is forced true for the StopAll call.
            if (this.shoutDown)
            {
                if (this.HDplus != null && this.HDplus.IsConnect())
                    this.HDplus.Device.PowerOff();

                this.automatically = true;
            }

            // stopReally is raised once StopAll is posted, not once it has run.
            ma.LaunchOnMainThread(() =>
            {
                ma.StopAll(this.automatically, this.isOnError);
            });

            this.stopReally = true;
        }

        /// <summary>
        /// Example: a pause of 7 becomes 6, then 5, and stays at 5 on further events.
        /// </summary>
        private void Device_OnSlowGetSampleEvent(object sender, HDplus.Manager.Device.GenericEventArgs e)
        {
            if (_threadHeartSleep > 5 && _changeSleepTime)
            {
                _threadHeartSleep -= 1;
                myLogger.Debug("ThreadHeartSleep-=" + _threadHeartSleep.ToString() + "|" + e.Detail);
            }
        }

        /// <summary>
        /// Each event lengthens the pause by 1 ms up to 30, so reads become less frequent.
        /// </summary>
        private void Device_OnFastGetSampleEvent(object sender, HDplus.Manager.Device.GenericEventArgs e)
        {
            if (_threadHeartSleep < 30 && _changeSleepTime)
            {
                _threadHeartSleep += 1;
                myLogger.Debug("ThreadHeartSleep+=" + _threadHeartSleep.ToString() + "|" + e.Detail);
            }
        }

        /// <summary>
        /// A batch is fetched only once more than threadHeartSleep ms have passed since the
        /// previous batch; the interval comes from settings on each pass and ignores the device
        /// events.
        /// </summary>
        public void BeatVirtual()
        {
            this.stop = false;
            this.stopReally = false;
            this.isOnError = false;
            this.playAuto = false;
            this.playRev = false;
            this.forceAcquisition = false;
            int waitForBonate = 0;
            this.ResetQueues();

            // As in Beat, an automatic start stops by itself on the good-sample count.
            if (ma.automaticBool)
            {
                playAuto = true;
            }
            stopReally = false;

            short bufferCounter;
            int threadHeartSleep;

            DateTime playerFlagTime = DateTime.Now;
            {
                //wait for displayEcg component..
                while (!ma.DisplayEcg.IsReady || ma.DisplayEcg.Width <= 0)
                {
                    myLogger.Trace("Wait for displayEcg component..");
                    Thread.Sleep(500);
                    // Same 4-second limit as Beat, but the timeout posts StopAll directly with the
                    // error flag set.
                    if ((DateTime.Now - playerFlagTime).TotalSeconds > 4)
                    {
                        // force stop
                        myLogger.Warn("Waited too long for displayEcg component.");
                        this.stop = true;
                        this.stopReally = true;
                        ma.LaunchOnMainThread(() => ma.StopAll(this.automatically, true));
                        return;
                    }
                }

                // Not wrapped in a try here, so a start failure leaves the method as an exception.
                HDplus.Device.Start();
            }

            bufferCounter = 0;
            threadHeartSleep = 0;

            DateTime tmrProcessBuffer = DateTime.Now;

            ma.DatabaseExam.TimeOfAcquisition = tmrProcessBuffer;

            int timeFlag = 0;

            waitForBonate = 0;
            while (!this.stop)
            {
                var dimAndTime = SettingsCore.DimAndTimeDisplay;
                bufferCounter = (short)dimAndTime.filterBufferSize;
                threadHeartSleep = dimAndTime.threadHeartSleep;

                TimeSpan span = (DateTime.Now - tmrProcessBuffer);
                timeFlag = (int)(span.TotalMilliseconds % 2);

                if (span.TotalMilliseconds > threadHeartSleep)
                {
                    List<HDplus.Manager.Sample.RawSample> campioni = new List<HDplus.Manager.Sample.RawSample>();
                    // The return value is ignored; whatever the list holds is enqueued.
                    this.HDplus.Device.GetSamples(out campioni);
                    lock (sample)
                    {
                        foreach (var sam in campioni)
                        {
                            sample.Enqueue(sam);
                        }
                    }

                    // waitForBonate is never incremented in this loop and stays 0, so the filter
                    // handle is set after every fetched batch.
                    if ((waitForBonate % bufferCounter) == 0)
                    {
                        ma.waitHandleFilter.Set();
                    }

                    if (timeFlag >= 2)
                    {
                        timeFlag = 0;
                    }
                    tmrProcessBuffer = DateTime.Now;
                    // Same rules as Beat, but break leaves at once; under forceAcquisition the
                    // loop ends at the next test, after one more sleep.
                    if (playAuto || playRev)
                    {
                        if (forceAcquisition)
                        {
                            if (ma.FilterCount >= SettingsCore.HeartTimeAuto)
                            {
                                this.stop = true;
                            }
                        }
                        else
                        {
                            if (playRev)
                            {
                                if (ma.FilterCount >= SettingsCore.HeartTimeAuto)
                                {
                                    this.stop = true;
                                    break;
                                }
                            }
                            else
                            {
                                if (ma.FilterCountGoodSample >= SettingsCore.HeartTimeAuto)
                                {
                                    this.stop = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                Thread.Sleep(threadHeartSleep);
            }

            waitForBonate = 0;

            // A Stop failure only sets the error flag and is not logged.
            try
            {
                if (!HDplus.Device.Stop(false, false))
                {
                    this.isOnError = true;
                }
            }
            catch
            {
                this.isOnError = true;
            }


            // Unlike Beat, power-off here does not check the connection first.
            if (this.shoutDown)
            {
                this.HDplus.Device.PowerOff();
                this.automatically = true;
            }

            ma.LaunchOnMainThread(() =>
            {
                ma.StopAll(this.automatically, this.isOnError);
            });

            this.stopReally = true;
        }
        #endregion
    }
}
