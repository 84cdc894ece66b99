/*
 * Holds small helpers around exam handling: an event-args type carrying a lead-failure flag, a
 * worker that scrolls the ECG view behind a busy indicator and then raises completion flags, and a
 * routine that emails exams as PDFs. The email path calls SavePdf for each exam, passes the saved
 * paths to CreateMessageWithAttachment, and deletes those files in a finally block whether
 * composing succeeds or throws.
 */
using Cyrinor;
using Cyrinor.Localization;

using NLog;

using static Cyrinor.Localization.ResourceLocalizer; // importante!

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace Cyrinor
{
    /// <summary>
    /// Al termine della creazione di un nuovo esame è lanciato l'evento
    /// </summary>
    public class PrintEventArgs : EventArgs
    {
        /// <summary>
        /// Set only by the constructor and exposed read-only through IsLeadFail.
        /// </summary>
        private bool _isLeadFail;

        public PrintEventArgs(bool IsLeadFail)
        {
            _isLeadFail = IsLeadFail;
        }
        public bool IsLeadFail
        {
            get { return _isLeadFail; }
        }

    }
    /// <summary>
    /// Indicator changes go through LaunchOnMainThread, so Start runs on a worker thread while
    /// callers poll Stop and StopReally.
    /// </summary>
    public class ProgressDisplay
    {
        private static NLog.Logger myLogger = LogManager.GetLogger("default");
        /// <summary>
        /// Raised only as the last step of Start, after stop, so true means the scroll job has
        /// actually finished.
        /// </summary>
        private bool stopReally = false;
        private views.MainFormView _ma;
        private bool stop = false;
        /// <summary>
        /// Flag che impone la terminazione
        /// </summary>
        public bool Stop
        {
            get { return stop; }
            set { stop = value; }
        }
        public bool StopReally
        {
            get { return stopReally; }
        }
        public ProgressDisplay(views.MainFormView view)
        {
            _ma = view;
        }

        /// <summary>
        /// Cancellation is checked before the indicator is shown and again after it is hidden; a
        /// cancelled token throws there, leaving both flags unset, so a caller polling StopReally
        /// sees the job as unfinished.
        /// </summary>
        public void Start(System.Drawing.Point pointMouse, int horizontalOffset, List<Campione> samples, System.Threading.CancellationToken ct)
        {
            myLogger.Debug("BEGIN");

            ct.ThrowIfCancellationRequested();
            _ma.LaunchOnMainThread(() => { _ma.DisplayEcg.setActivityIndicator(true); });
            _ma.ScrollPosition(pointMouse, horizontalOffset, samples);
            _ma.LaunchOnMainThread(() => { _ma.DisplayEcg.setActivityIndicator(false); });
            ct.ThrowIfCancellationRequested();

            stop = true;
            myLogger.Debug("END");
            stopReally = true;

        }
    } // Class
      //##############################################################################################################################################################
    public class ProgressEmail
    {
        private static NLog.Logger myLogger = LogManager.GetLogger("default");
        /// <summary>
        /// Exams whose PDF fails to save are logged and skipped, so the draft may have fewer
        /// attachments than exams, or none.
        /// </summary>
        public static void New(bool Auto10sec, views.MainFormView ma, IList<database.Exam> Exams)
        {
            myLogger.Debug("BEGIN");
            List<string> attachmentFilePaths = new List<string>();
            foreach(var exam in Exams)
            {
                string _filename = string.Empty;
                if (ma.SavePdf(exam, Auto10sec, true, out _filename) != true)
                {
                    myLogger.Error("ma.SavePdf(" + _filename + ")=false");
                }
                else
                {
                    attachmentFilePaths.Add(_filename);
                }
            }
            try
            {
                // Wait blocks until composing completes; any failure arrives wrapped in an
                // AggregateException and is only logged as a warning.
                CreateMessageWithAttachment(attachmentFilePaths, ma).Wait();
            }
            catch(Exception ex)
            {
                myLogger.Warn(ex);
            }
            finally
            {
                // Runs after success or failure, so the temporary PDFs are removed once composing
                // returns; File.Exists skips paths already gone.
                foreach(var path in attachmentFilePaths)
                {
                    if(File.Exists(path))
                        File.Delete(path);
                }
            }
            myLogger.Debug("END");
        }

        /// <summary>
        /// Example: "scan.PDF" gives ".pdf", then "pdf" once the dot is dropped, which goes to the
        /// Android lookup; no extension, or a null lookup result, falls back to
        /// application/octet-stream.
        /// </summary>
        private static string GetMimeType(string fileName)
        {
            string extension = Path.GetExtension(fileName).ToLower();
            string ret = "application/octet-stream";
            if (! string.IsNullOrWhiteSpace(extension))
            {
                extension = extension.Substring(1);
                ret = Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);
            }
            return (ret == null ? "application/octet-stream" : ret);
        }
        public static async System.Threading.Tasks.Task CreateMessageWithAttachment(List<string> lAttachmentFilePath, views.MainFormView ma)
        {
            var message = new EmailMessage();
            foreach (var attchmentFilePath in lAttachmentFilePath)
            {
                message.Attachments.Add(new EmailAttachment(attchmentFilePath, GetMimeType(attchmentFilePath)));
            }
            await Email.ComposeAsync(message);
        
        }
    }// class
}
