/*
 * Runs a background queue of plugin jobs that either fetch a working list from a touch plugin
 * (GET) or transmit an exam's SCP data through one (SEND). Producers call the Add methods, which
 * check the job, put it into the shared _jobs collection under its lock, update the view's counter
 * and set MainFormView.waitHandleProgressPlugin. Start runs on its own thread: it takes the first
 * job and runs Get or Send, then removes the job on success or moves it to the back to retry it.
 * It blocks when the queue is empty. SEND jobs that asked for user notice are gathered and
 * reported in one summary when the queue drains, and Dispose stops the loop and waits a bounded
 * time for it to end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using Cyrinor.views;
using Cyrinor.database;
using System.Threading;
using Cyrinor.plugin;
using Cyrinor.Localization;
using static Cyrinor.Enumeration;

namespace Cyrinor
{
    public class ProgressPlugin : IDisposable
    {
        /// <summary>
        /// Checked by Start after each wait and sleep; setting it through Stop alone does not wake
        /// a loop blocked on the wait handle, while Dispose also sets the handle.
        /// </summary>
        private bool stop = false;
        /// <summary>
        /// Id given to the placeholder exam of a GET job; such jobs may carry no SCP blob and are
        /// left out of Count.
        /// </summary>
        public const Int16 ID_DUMMY = -1;

        /// <summary>
        /// Start sleeps twice this many milliseconds between jobs and checks the stop flag after
        /// each half, so about one second passes per job.
        /// </summary>
        private const UInt16 THREADSLEEP = 500;
        /// <summary>
        /// Consecutive Send failures allowed before logging drops to Trace and error popups stop;
        /// Send resets the counter on success and Start resets it when it begins.
        /// </summary>
        private const UInt16 LIMIT_ERROR_COUNTER = 10;
        /// <summary>
        /// Shared by all jobs, so a run of failures can span different exams in a row.
        /// </summary>
        private UInt16 _errorCounter;
        public bool Stop
        {
            get { return stop; }
            set { stop = value; }
        }
        /// <summary>
        /// Queues a GET job for a fresh reset exam that carries the current connectivity and
        /// interpretation settings, through the priority path and with user notice.
        /// </summary>
        public void AddNewWorkingList()
        {
            Exam newWorkinglist = MainFormView.ResetExam(new Exam());
            newWorkinglist.Connectivity = SettingsCore.Connectivity;
            newWorkinglist.Interpretation = SettingsCore.InterpretationType;
            newWorkinglist.Id = ProgressPlugin.ID_DUMMY;
            PluginJob job = new PluginJob();
            job.Interface = INTERFACE.GET;
            job.Exam = newWorkinglist;
            job.NotifyUser = true;
            Add(job, true);
        }
        /// <summary>
        /// Failed jobs go to the back so the other queued jobs get a turn before the retry.
        /// </summary>
        private void MoveToLast(PluginJob job)
        {
            lock (_jobs)
            {
                _jobs.MoveToLast(job);
            }
        }
        /// <summary>
        /// Counts the queued jobs other than GET placeholders on a snapshot taken under the lock;
        /// the result feeds the view's counter through LinkCounter.
        /// </summary>
        public Int16 Count()
        {
            Int16 ret = 0;
            lock (_jobs)
            {
                ret = (Int16)(_jobs.ToList().Where(j => j.Id != ProgressPlugin.ID_DUMMY).Count());
            }
            return ret;
        }
        /// <summary>
        /// Called by Start only for jobs whose Get or Send returned true; the view's counter is
        /// refreshed afterwards.
        /// </summary>
        private void Remove(PluginJob job)
        {
            lock (_jobs)
            {
                _jobs.Remove(job);
            }
            _mainFormView.LinkCounter(Count());
        }
        /// <summary>
        /// With onlyNotifyFalse set, only jobs queued without user notice are dropped, and in this
        /// class only the auto-send paths queue such jobs; otherwise the whole queue is emptied.
        /// </summary>
        private void Clear(bool onlyNotifyFalse)
        {
            if (!onlyNotifyFalse)
            {
                lock (_jobs)
                {
                    _jobs.Clear();
                }
            }
            else
            {
                lock (_jobs)
                {
                    // The matches are copied with ToList first, so removing them does not change
                    // the sequence being enumerated.
                    foreach (var job in _jobs.Where(j => j.NotifyUser == false).ToList())
                    {
                        _jobs.Remove(job);
                    }
                }
            }
        }
        /// <summary>
        /// Queues every exam the database returns as waiting to be sent and reports whether there
        /// was at least one. Each goes through Add, so blobs that fail its checks are skipped and a
        /// job the collection already Contains is not added again.
        /// </summary>
        private bool AddFromDatabase(bool notifyUser)
        {
            List<IExam> list = DatabaseHelper.SelectAllToSend();
            foreach (Exam exam in list)
            {
                Add(exam, notifyUser);
            }
            if (list.Count == 0)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// With auto-send off a newly acquired exam is not queued here; it can still be queued
        /// later through AddExistingExam.
        /// </summary>
        public void AddNewExam(Exam Exam)
        {
            if (_autoSend)
            {
                Add(Exam, false);
            }
        }
        /// <summary>
        /// A request for one exam: it is queued with user notice and priority even when auto-send
        /// is off.
        /// </summary>
        public void AddExistingExam(Exam Exam)
        {
            Add(Exam, true, true);
        }
        /// <summary>
        /// With auto-send on, the pending database exams were already queued by the constructor or
        /// the AutoSend setter, so nothing is added and true is returned. Otherwise they are queued
        /// now with user notice, and the result tells whether any existed.
        /// </summary>
        public bool AddExistingExam()
        {
            if (_autoSend)
            {
                return true;
            }
            return AddFromDatabase(true);
        }
        /// <summary>
        /// Wraps an exam in a SEND job built on Exam.Clone(); priority moves an equal job that is
        /// already queued to the front.
        /// </summary>
        private void Add(Exam Exam, bool notifyUser, bool priority = false)
        {
            // An archived exam queued for sending is marked TOSEND in the database too, so one
            // that is not sent yet is queued again from the database at the next start.
            if (Exam.IsArchived && Exam.Trasmitted != TRASMITTED.TOSEND)
            {
                Exam.Trasmitted = TRASMITTED.TOSEND;
                DatabaseHelper.Update(Exam);
            }
            PluginJob job = new PluginJob();
            job.Interface = INTERFACE.SEND;
            job.Exam = Exam.Clone();
            job.NotifyUser = notifyUser;
            Add(job, priority);
        }
        /// <summary>
        /// Rejects a job whose exam has no SCP blob unless it is a GET placeholder, and any blob of
        /// length 10 or less; a rejected job is only logged and never queued.
        /// </summary>
        private void Add(PluginJob job, bool priority = false)
        {
            if (job.Exam.ScpBlob == null & job.Exam.Id != ProgressPlugin.ID_DUMMY)
            {
                myLogger.Error("job.Exam.ScpBlob == null");
                return;
            }
            if (job.Exam.ScpBlob != null && job.Exam.ScpBlob.Length <= 10)
            {
                myLogger.Error("job.Exam.ScpBlob.Length <= 10");
                return;
            }
            // A priority job already in the collection is moved to the front; a new one is added
            // the same way as a normal job, so priority only reorders a job that is already
            // queued.
            if (priority)
            {
                lock (_jobs)
                {
                    if (!_jobs.Contains(job))
                    {
                        _jobs.Add(job);
                    }
                    else
                    {
                        _jobs.MoveToFirst(job);
                    }
                }
            }
            else
            {
                lock (_jobs)
                {
                    if (!_jobs.Contains(job))
                    {
                        _jobs.Add(job);
                    }    
                }
            }
            // The handle is set even when nothing was added; that only wakes the loop for one more
            // pass.
            _mainFormView.LinkCounter(Count());
            MainFormView.waitHandleProgressPlugin.Set();
        }
        /// <summary>
        /// Shared between the producer threads and the Start thread; every access in this class
        /// takes a lock on this object.
        /// </summary>
        private JobCollection _jobs = new JobCollection();
        /// <summary>
        /// Switching on queues the pending database exams without notice; switching off drops the
        /// jobs queued without notice and keeps those the user asked for. Storing the same value
        /// again changes nothing else.
        /// </summary>
        public bool AutoSend
        {
            get { return _autoSend; }
            set
            {
                if (value & !_autoSend)
                {
                    AddFromDatabase(false);
                }
                if (!value & _autoSend)
                {
                    Clear(true);
                }
                _autoSend = value;
            }
        }
        private Cyrinor.views.MainFormView _mainFormView;
        private bool _autoSend;
        /// <summary>
        /// _mainFormView is set before AddFromDatabase because Add reports the count to the view.
        /// </summary>
        public ProgressPlugin(MainFormView view, bool autoSend)
        {
            _mainFormView = view;
            _autoSend = autoSend;
            if (_autoSend)
            {
                AddFromDatabase(false);
            }
        }
        /// <summary>
        /// Set only when Start leaves its loop; Dispose polls it to learn that the worker has
        /// ended.
        /// </summary>
        private bool _stopReally;
        public bool StopReally
        {
            get { return _stopReally; }
        }
        /// <summary>
        /// Worker loop meant for its own thread. ListJobNotify is local to it and holds each
        /// notifying SEND job once, with its latest result in Processed, until the queue drains and
        /// the summary is shown.
        /// </summary>
        public void Start()
        {
            myLogger.Debug("BEGIN");
            JobCollection ListJobNotify = new JobCollection();
            _errorCounter = 0;
            while (!stop)
            {
                bool anyJob;
                PluginJob job;
                lock (_jobs)
                {
                    anyJob = _jobs.Any();                    
                }
                myLogger.Trace("_jobs.isAny:" + anyJob.ToString()); //PER DEBUG
                // The queue is empty: report the batch of notifying SEND jobs, then block until
                // Add or Dispose sets the handle.
                if (!anyJob)
                {

                    short countTransmitted = 0;
                    short countNotify = 0;
                    foreach (PluginJob job2 in ListJobNotify)
                    {
                        countNotify++;
                        if (job2.Interface == INTERFACE.SEND)
                        {
                            if (job2.Processed)
                            {
                                countTransmitted++;
                            }
                        }
                    }
                    // Example: three notifying jobs of which two succeeded give the localized text
                    // followed by " 2 / 3".
                    if (countNotify != 0)
                    {
                        String message = ResourceLocalizer.LocalizeString("touchplugmanager.trasmitted_count");
                        message = message + " " + countTransmitted.ToString() + " / " + countNotify.ToString();
                        _mainFormView.ShowPopUp(LOG_LEVEL.INFO, message, true);

                        // listExam is taken before ListJobNotify is cleared below; the lambda runs
                        // later on the main thread and uses listExam, not the collection.
                        var listExam = ListJobNotify.ToList();

                        // Read now, so the lambda uses the value of this moment rather than
                        // whatever CommandLine holds when the main thread runs it.
                        var application = SettingsCore.CommandLine.Application;
                        _mainFormView.LaunchOnMainThread(() => {  _mainFormView.ReturnPlugin(listExam, application); });  //lo faccio in maniera asincrona per non bloccare questo thread mentre aspetto modifiche da utente                    
                        ListJobNotify.Clear();
                    }

                    MainFormView.waitHandleProgressPlugin.WaitOne();
                }
                // Dispose sets the stop flag before it sets the handle, so a wake caused by
                // shutdown ends here without touching the queue.
                if (stop)
                {
                    break;
                }
                // The catch covers an empty collection, for example after Clear ran between the
                // Any check and here; the loop then starts over and waits.
                lock (_jobs)
                {
                    try
                    {
                        job = _jobs.First();
                    }
                    catch (InvalidOperationException)
                    {
                        myLogger.Warn("_jobs.First():InvalidOperationException");
                        continue;
                    }
                }
                myLogger.Trace("_jobs.First():" + job.Exam.Id.ToString()); //PER DEBUG

                bool ret = false;

                if (job.Interface == INTERFACE.GET)
                {
                    ret = Get(job);
                }
                else
                {
                    ret = Send(job);
                }

                if (!ret)
                {
                    myLogger.Warn("job:Id=" + job.Exam.Id.ToString() + ":Interface=" + job.Interface.ToString() + ":return=" + ret.ToString());
                }
                else
                {
                    myLogger.Debug("job:Id=" + job.Exam.Id.ToString() + ":Interface=" + job.Interface.ToString() + ":return=" + ret.ToString());
                }

                // Success removes the job and failure sends it to the back, so a job that keeps
                // failing stays queued and is retried after the others; the summary popup waits
                // until the queue is empty.
                if (ret)
                {
                    Remove(job);
                }
                else
                {
                    MoveToLast(job);
                }
                // Removing and re-adding keeps one entry per job, placed at the end and holding
                // the result of its last attempt.
                if ((job.Interface == INTERFACE.SEND) && (job.NotifyUser == true))
                {
                    job.Processed = ret;                    
                    if (ListJobNotify.Contains(job))
                    {
                        ListJobNotify.Remove(job);
                    }
                    ListJobNotify.Add(job);
                }
                for (int i = 0; i < 2; i++)
                {
                    Thread.Sleep(ProgressPlugin.THREADSLEEP);
                    if (stop)
                    {
                        break;
                    }
                }
            }
            _stopReally = true;
            myLogger.Debug("END");
        }
        /// <summary>
        /// Runs a GET job. It picks the plugin named by the GET setting, or by the command line
        /// when that names one, fetches its contexts, replaces the stored working list with them
        /// and hands the new entries to the view. It returns false when the plugin is missing or
        /// throws, or when any context cannot be loaded or saved; the job is then retried from the
        /// back of the queue, which fetches and replaces the list again.
        /// </summary>
        public bool Get(PluginJob job)
        {
            myLogger.Debug("BEGIN");
            String message = String.Empty;

            String sTouchPlugGet = SettingsCore.TouchPlugGet;

            myLogger.Trace("sTouchPlugGet=" + sTouchPlugGet);

            // Kept so the command line can be written back if no plugin matches.
            SettingsCore.COMMANDLINE CommandLineTmp = SettingsCore.CommandLine;

            myLogger.Trace("CommandLineTmp.PluginGet=" + CommandLineTmp.PluginGet);
            myLogger.Trace("CommandLineTmp.PathFolder=" + CommandLineTmp.PathFolder);
            myLogger.Trace("CommandLineTmp.PathUserConfig=" + CommandLineTmp.PathUserConfig);
            myLogger.Trace("CommandLineTmp.PathFile=" + CommandLineTmp.PathFile);

            if (SettingsCore.CommandLine.PluginGet != null && SettingsCore.CommandLine.PluginGet != String.Empty)
            {
                sTouchPlugGet = SettingsCore.CommandLine.PluginGet;
                myLogger.Trace("new sTouchPlugGet=" + sTouchPlugGet);
            }

            // Find returns the first plugin held by the view whose Name matches exactly.
            ITouchPlug plug = MainFormView.myTouchPlugins.Find(delegate (ITouchPlug item) { return item.Name == sTouchPlugGet; });
            if (plug == null)
            {
                SettingsCore.CommandLine = CommandLineTmp;
                message = ResourceLocalizer.LocalizeString("touchplugmanager.noconfiguration");
                if (job.NotifyUser)
                {
                    _mainFormView.ShowPopUp(LOG_LEVEL.WARNING, message, true);
                }
                myLogger.Warn("plug=null");
                RefreshPluginSettings();
                return false;
            }

            // Every exit after this point goes through RefreshPluginSettings.
            SettingsCore.OverridePluginSettings(plug);
  
            List<Cyrinor.plugin.IPluginContext> contexts = null;
            try
            {
                contexts=plug.Get();
            }
            catch (Exception e)
            {
                string info = string.Empty;
                // For a PluginException the popup text is looked up under "touchplugmanager." plus
                // the inner exception's message when it has one, or plus the error code otherwise,
                // and the log gets the raw text; for any other exception the full text is logged
                // and the message stays empty.
                if (e.GetType() == typeof(PluginException))
                {
                    PluginException exc = (PluginException)e;
                    if (exc.InnerException != null && exc.InnerException.Message != string.Empty)
                    {
                        message = ResourceLocalizer.LocalizeString("touchplugmanager." + exc.InnerException.Message);
                        info = exc.InnerException.Message;
                    }
                    else
                    {
                        message = ResourceLocalizer.LocalizeString("touchplugmanager." + exc.ErrorCode);
                        info = exc.Message;
                    }
                }
                else
                {
                    info = e.ToString();
                }
                if (job.NotifyUser)
                {
                    _mainFormView.ShowPopUp(LOG_LEVEL.ERROR, message, true);
                }
                RefreshPluginSettings();
                myLogger.Error("plug.Get():" + info);
                return false;
            }

            int dupCounter = 0;
            int getCounter = 0;
            int count = 0;
            var listWorkingList = new List<IExam>();
            bool ret = true;
            DatabaseHelper.DeleteAll_WorkingList(); //Annullo la lista di lavoro non trasmessa

            // A context whose SCP fails to load or whose record fails to save is skipped and makes
            // the method return false, but the remaining contexts are still stored.
            foreach (IPluginContext context in contexts)
            {
                count++;
                WorkingList workingList = new WorkingList();
                workingList.ScpBlob = context.scp;
                if (!scp.SCPHelper.Load(workingList, false))
                {
                    ret = false;
                    myLogger.Error("scp.SCPHelper.Load");
                    continue;
                }
 
                workingList.Connectivity= SettingsCore.Connectivity;
                if (DatabaseHelper.New(workingList)) //Salvo il workingList su database locale
                {                                    
                    listWorkingList.Add(workingList);
                    getCounter++;
                }
                else
                {
                    ret = false;
                    myLogger.Error("database.DatabaseHelper.New(workingList) == false");
                    continue;
                }                
            }

            // Example: five contexts of which four loaded and saved give " 5 / 4"; the first
            // number counts every context received, the second those stored.
            message = ResourceLocalizer.LocalizeString("touchplugmanager.received_count");
            message = message + " " + count.ToString() + " / " + (getCounter + dupCounter).ToString();
            if (job.NotifyUser)
            {
                _mainFormView.ShowPopUp(LOG_LEVEL.INFO, message, true);
            }

            // Read before RefreshPluginSettings below sets Application to NOTHING, so the main
            // thread receives the value in force for this fetch.
            var application = SettingsCore.CommandLine.Application;
            _mainFormView.LaunchOnMainThread(() => { _mainFormView.ReturnPlugin(listWorkingList, application); });  //lo faccio in maniera asincrona per non bloccare questo thread mentre aspetto modifiche da utente                    

            RefreshPluginSettings();
            myLogger.Debug("END");
            return ret;

        }
        /// <summary>
        /// Sets the command-line Application to NOTHING, reading CommandLine, changing it and
        /// assigning it back as a whole, then asks the view to refresh its plugin settings; after
        /// any job, later code sees NOTHING.
        /// </summary>
        private void RefreshPluginSettings(bool resetApplication=false)
        {
           
            myLogger.Trace("BEGIN");
            APPLICATION application = SettingsCore.CommandLine.Application;
            var currentCommandLine = SettingsCore.CommandLine;
            currentCommandLine.Application = APPLICATION.NOTHING;
            SettingsCore.CommandLine = currentCommandLine;
            _mainFormView.RefreshPluginSettings();
            myLogger.Trace("BEGIN");
        }
        /// <summary>
        /// Runs a SEND job on a further clone of the job's exam. It picks the plugin named by the
        /// send setting or the command line, reloads an archived exam from the database, checks the
        /// SCP data, sends it with the exam's connectivity and marks the exam transmitted. Each
        /// failure returns false, so Start requeues the job at the back.
        /// </summary>
        private bool Send(PluginJob job)
        {
            myLogger.Debug("BEGIN");
            int sendCounter = 0;
            String message = String.Empty;
            String sTouchPlugGet = SettingsCore.TouchPlugSend;
            bool ret = false;
            Exam exam = job.Exam.Clone();
            // The blob check is repeated below, after archived exams are reloaded.
            if (exam.ScpBlob==null || exam.ScpBlob.Length<=1)
            {
                myLogger.Error("Exam.ScpBlob==null");
                return false;
            }
            if (SettingsCore.CommandLine.PluginSend != null && SettingsCore.CommandLine.PluginSend != String.Empty)
            {
                sTouchPlugGet = SettingsCore.CommandLine.PluginSend;
            }
            ITouchPlug plug = MainFormView.myTouchPlugins.Find(delegate (ITouchPlug item) { return item.Name == sTouchPlugGet; });
            if (plug == null)
            {
                message = ResourceLocalizer.LocalizeString("touchplugmanager.noconfiguration");
                myLogger.Warn(message);
                if (job.NotifyUser)
                {
                    _mainFormView.ShowPopUp(LOG_LEVEL.WARNING, message, true);
                }
                return false;
            }
            if (exam == null)
            {
                myLogger.Warn(message);
                if (job.NotifyUser)
                {
                    message = ResourceLocalizer.LocalizeString("touchplugmanager.nothing_to_trasmit");
                    _mainFormView.ShowPopUp(LOG_LEVEL.WARNING, message, true);
                }
                return false;
            }
            // An archived exam is refreshed from the database before sending, so the stored
            // version goes out; a failed load fails the job.
            if (exam.IsArchived)
            {
                if (!DatabaseHelper.Load(exam))
                {
                    message = "database.DatabaseHelper.Load(Exam) == false:id" + exam.Id.ToString();
                    myLogger.Error(message);
                    if (job.NotifyUser)
                    {
                        message = ResourceLocalizer.LocalizeString("touchplugmanager.nothing_to_trasmit");
                        _mainFormView.ShowPopUp(LOG_LEVEL.WARNING, message, true);
                    }
                    return false;
                }
            }
            // Every exit from this try block, its early returns and exceptions included, runs
            // RefreshPluginSettings in the finally; the returns above it do not.
            try
            {
                if (exam.ScpBlob == null || exam.ScpBlob.Length <= 1)
                {
                    myLogger.Error("Exam.ScpBlob==null");
                    return false;
                }
                if (!scp.SCPHelper.Check(exam))
                {
                    myLogger.Error("scp.SCPHelper.Check(Exam) == false:Id" + exam.Id.ToString());
                    return false;
                }
                SettingsCore.OverridePluginSettings(plug);
                IPluginContext context = plug.Context;
                // The blob goes into the plugin's context, and the exam's connectivity is written
                // into the plugin settings, which are assigned back through the Settings property
                // before Send.
                context.scp = exam.ScpBlob;
                var settings = plug.Settings;
                settings.Connectivity = (SETTINGS.CONNECTIVITY)exam.Connectivity;
                plug.Settings = settings;
                plug.Send(context);
                context = null;
                // The job's exam is marked as well, because the job, not this clone, is what Start
                // later passes to ReturnPlugin in the summary.
                exam.Trasmitted = TRASMITTED.YES;
                job.Exam.Trasmitted = TRASMITTED.YES;
                // Only an archived exam is written back to the database. After a successful update
                // the send counts as done; with NoHistory the record is then deleted, and a failed
                // delete is only logged.
                if (exam.IsArchived)
                {
                    if (!DatabaseHelper.Update(exam))
                    {
                        myLogger.Error("scp.DatabaseHelper.Update(Exam) == false:Id=" + exam.Id.ToString());
                        if (job.NotifyUser)
                        {
                            _mainFormView.ShowPopUp(LOG_LEVEL.ERROR, ResourceLocalizer.LocalizeString("system.save_failed"), true);
                        }
                    }
                    else
                    {
                        ret = true;
                        myLogger.Trace("Send:OK:" + job.Exam.Id.ToString());
                        if (SettingsCore.NoHistory)
                        {
                            if (!DatabaseHelper.Delete(exam))
                            {
                                myLogger.Error("scp.DatabaseHelper.Delete(Exam) == false:Id=" + exam.Id.ToString());
                            }
                            else
                            {
                                myLogger.Info("scp.DatabaseHelper.Delete(Exam) == true:Id=" + exam.Id.ToString());
                            }
                        }
                    }
                }
                sendCounter++;
                // A success ends a run of failures, so later failures are logged and shown
                // normally again.
                _errorCounter = 0;
            }
            catch (Exception e)
            {
                // Consecutive failures 1 to 10 are logged as warning or error and shown to a
                // notified user. From the 11th on they go to Trace only and show no popup, until a
                // count of 32768 resets the counter to zero and popups appear again.
                _errorCounter++;
                message = string.Empty;
                if (e.GetType() == typeof(PluginException))
                {
                    PluginException exc = (PluginException)e;
                    if (exc.InnerException != null && exc.InnerException.Message != string.Empty)
                    {
                        // Only the part of the inner message before the first ':' is used as the
                        // key, so "code:detail" is looked up as "touchplugmanager.code".
                        string[] ArrMsg = e.InnerException.Message.ToString().Split(':');
                        message = ResourceLocalizer.LocalizeString("touchplugmanager." + ArrMsg[0]);
                    }
                    else
                    {
                        message = ResourceLocalizer.LocalizeString("touchplugmanager." + exc.ErrorCode);
                    }
					if (_errorCounter > LIMIT_ERROR_COUNTER)
                    {
						if (_errorCounter > Int16.MaxValue)
                        {							
							_errorCounter = 0;
						}
                        myLogger.Trace(message);
                    }
                    else
                    {
                        myLogger.Warn(message);
                    }                    
                }
                else
                {
                    message = e.ToString();
                    if (_errorCounter> LIMIT_ERROR_COUNTER)
                    {
						if (_errorCounter > Int16.MaxValue)
                        {
							_errorCounter = 0;
						}						
						myLogger.Trace(message);
					}
                    else
                    {
						myLogger.Error(message);
					}
                }
                if (job.NotifyUser)
				{
					if (_errorCounter <= LIMIT_ERROR_COUNTER)
					{
						_mainFormView.ShowPopUp(LOG_LEVEL.ERROR, message, true);
					}                    
                }
            }
            finally
            {
                RefreshPluginSettings();
            }
            myLogger.Trace("END");
            return ret;
        }
        /// <summary>
        /// Sets the stop flag and the handle, so a waiting Start wakes and exits. It then polls
        /// StopReally every 100 ms for at most 8000 ms (80 polls) and returns even if the worker is
        /// still busy, for example inside a plugin call.
        /// </summary>
        public void Dispose()
        {
            myLogger.Debug("BEGIN");
            stop = true;
            if (MainFormView.waitHandleProgressPlugin != null)
            {
                MainFormView.waitHandleProgressPlugin.Set();
            }

	        int counter = 0;
	        while(!_stopReally)
	        {
		        counter += 100;
		        System.Threading.Thread.Sleep(100);
		        myLogger.Trace("Wait...");
		        if (counter>=8000)
			        break;
	        }
            myLogger.Debug("END");
        }
        private static Logger myLogger = LogManager.GetLogger("default");
    }
}
