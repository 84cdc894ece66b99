/*
 * Saves on request from a background thread. Each time MainFormView.waitHandleProgressSave is set,
 * Start writes the PDF of the current exam if OnlyPdf was set. Otherwise, while IsHDplusStart is
 * true and the screen is ECG, it stores the last ten seconds of buffered samples as a ten-second
 * ECG and may print it. Setting Stop alone does not wake the thread; the loop exits after the next
 * signal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using Cyrinor.views;
using Cyrinor.database;
using Cyrinor.Localization;
using static Cyrinor.Enumeration;

namespace Cyrinor
{
    public class ProgressSave
    {
        private bool stopReally = false;
        private MainFormView _mainFormView;
        /// <summary>
        /// A one-shot request: Start clears it after writing the PDF, so the next signal takes the
        /// ten-second path.
        /// </summary>
        private bool onlyPdf = false;
        private bool auto10sec = false;
        private bool stop = false;
        public bool Stop
        {
            get { return stop; }
            set { stop = value; }
        }
       
        public bool OnlyPdf
        {
            get { return onlyPdf; }
            set { onlyPdf = value; }
        }
        public bool Auto10sec
        {
            get { return auto10sec; }
            set { auto10sec = value; }
        }
        /// <summary>
        /// Set when Start returns; callers can poll it to see that the worker has ended.
        /// </summary>
        public bool StopReally
        {
            get { return stopReally; }
        }
        public ProgressSave(MainFormView view, bool Auto10sec)
        {
            _mainFormView = view;
            auto10sec = Auto10sec;
        }
        public void Start()
        {
            myLogger.Debug("BEGIN");
            while (!stop)
            {
                MainFormView.waitHandleProgressSave.WaitOne();
                if (stop)
                    break;
                if (onlyPdf)
                {
                    if (SettingsCore.View == LEADS_VIEW.BLANK)
                    {
                        if (!_mainFormView.SavePdf(_mainFormView.DatabaseExam, auto10sec, SettingsCore.PDF))
                        {
                            _mainFormView.ShowPopUp(LOG_LEVEL.ERROR, ResourceLocalizer.LocalizeString("system.save_failed"), true);
                        }
                    }
                    else
                    {
                        if (!_mainFormView.SavePdf(_mainFormView.DatabaseExam, auto10sec, SettingsCore.PDF))
                        {
                            _mainFormView.ShowPopUp(LOG_LEVEL.ERROR, ResourceLocalizer.LocalizeString("system.save_failed"), true);
                        }
                    }
                    onlyPdf = false;
                }
                else if (_mainFormView.IsHDplusStart & SettingsCore.Screen == SCREEN.ECG)
                {
                    // The acquisition time is set ten seconds back, so it marks the start of the
                    // saved window.
                    DateTime dtNow = DateTime.Now;
                    Exam exam = _mainFormView.DatabaseExam.Clone();
                    exam.TimeOfAcquisition = dtNow.AddSeconds(-10);
                    exam.Type = EXAM_TYPE.ECG_10_SEC;
                    int currOnMemory = 0;
                    List<Campione> ListCampSave = null;
                    // The window is taken under the same lock as the count, so the filter cannot
                    // cut the head of the buffer in between.
                    lock (_mainFormView.BufSampleACHP)
                    {
                        currOnMemory = _mainFormView.BufSampleACHP.Count();
                        // Example: 6000 buffered samples with SampleIn10Seconds of 5000 take
                        // GetRange(1000, 5000), the newest 5000; fewer than 5000 leave
                        // ListCampSave null, and nothing is saved.
                        if (currOnMemory >= SettingsCore.SampleIn10Seconds)
                            ListCampSave = _mainFormView.BufSampleACHP.GetRange(currOnMemory - SettingsCore.SampleIn10Seconds, SettingsCore.SampleIn10Seconds);
                    }

                    if (!(currOnMemory == 0 | currOnMemory < SettingsCore.SampleIn10Seconds))
                    {                        
                        //Salvo l'elettrocardiogramma

                        if (SettingsCore.AutoSaveLocal)
                        {
                            // This worker is the asynchronous saver itself, so the PDF of this
                            // exam is made here and now rather than deferred again.
                            if (!_mainFormView.SaveExam(exam, ListCampSave, true, false))
                            {
                                _mainFormView.ShowPopUp(LOG_LEVEL.ERROR, ResourceLocalizer.LocalizeString("system.save_failed"), true);
                                continue;
                            }
                        }
                        else
                        {
                            // Without local auto-save the exam only gets its SCP data built by
                            // SCPHelper.New; a failure is logged and skips printing.
                            if (!scp.SCPHelper.New(exam, ListCampSave, Convert.ToBoolean(
                                SettingsCore.Interpretation), EXAM_TYPE.ECG_10_SEC))
                            {
                                myLogger.Error("scp.SCPHelper.New:Id="+exam.Id.ToString());
                                continue;
                            }
                        }

                        // Printing needs AutoPrint and a passing printer check; both the
                        // local-save path and the SCP-only path reach it.
                        if (SettingsCore.AutoPrint && _mainFormView.CheckPrinter())
                        {                            
                            Cyrinor.print.PrintHelper.New(exam, false, _mainFormView);                            
                        }
                    }
                }
            }
            stopReally = true;
            myLogger.Debug("END");
        }
        private static Logger myLogger = LogManager.GetLogger("default");
    }
}
