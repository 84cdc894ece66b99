/*
 * Prints an ECG exam. New fills a Settings object from the global SettingsCore values and rejects
 * an exam without SCP data. It then runs a background task that generates the PDF and sends it to
 * the printer. The static mutex lets only one of these tasks run at a time, so overlapping
 * requests print one after another. ScpToPrintPdf sends PdfBlob to the Android print framework
 * through PdfPrintAdapter when the SDK version is above 19. On older SDKs it saves the PDF to a
 * file and opens it with an ACTION_VIEW intent. Failures are reported to the user through
 * MainFormView popups and an alarm sound.
 */
using Android.Print;
using Cyrinor.database;
using static Cyrinor.PDF.PDFCore;
using Cyrinor.pdf;
using Cyrinor.Localization;
using Cyrinor.views;
using static Cyrinor.Enumeration;
using NLog;
using System;
using System.Configuration;
using System.IO;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using System.Drawing;
using System.Threading.Tasks;
using Android.App;
using System.Threading;

namespace Cyrinor.print
{
    public class PrintHelper
    {
        private static Logger myLogger = LogManager.GetLogger("default");
        /// <summary>
        /// A process-wide lock shared by every call to New. Each background print task takes it
        /// first and releases it in its finally block, so jobs never overlap.
        /// </summary>
        private static Mutex _mutex = new Mutex();

        /// <summary>
        /// Auto10sec chooses which saved settings are used. When true, the layout and speed come
        /// from View and Rate; when false, they come from PrintView and PrintRate. The method
        /// returns as soon as the task is queued, so "END" is logged before printing finishes.
        /// </summary>
        public static void New(Exam exam, Boolean Auto10sec, MainFormView ma)
        {
            myLogger.Debug("BEGIN");

            Settings ReportSettings = new Settings();

            // ci sarebbero anche le ground theme color ed altre cose che non mi importano
            ReportSettings.CultureInfo = new System.Globalization.CultureInfo(SettingsCore.Language.ToString().Replace('_', '-'));

            // The two branches differ only in where the layout and speed come from; all other
            // fields are filled the same way.
            if (Auto10sec == true)// solo lo stato ridotto
            {
                // il valore zero presupponebbe il default del tag pdf ma non sarebbe corretto il valore deve essere calcolato
                ReportSettings.Gain = (PrintGain)((Int32)SettingsCore.Gain);

                ReportSettings.Grid = (GridSettings)SettingsCore.PrintGrid;

                ReportSettings.LayoutName = PDFHelper.ParsePDFLeadView(SettingsCore.View);

                // Not supportable in android + to avoid test negative value
                ReportSettings.RhythmLead = new ECG.SCPDefs.LEAD?[] { Enumeration.LeadFacility.Instance.RhythmLeads[0], Enumeration.LeadFacility.Instance.RhythmLeads[1], Enumeration.LeadFacility.Instance.RhythmLeads[2] };

                ReportSettings.ShowInterp = true;

                // Any accession number other than zero turns on the accession-number field.
                if (SettingsCore.AccessionNumber != 0)
                    ReportSettings.ShowAccessionNumber = true;
                else
                    ReportSettings.ShowAccessionNumber = false;

                ReportSettings.ShowQTcB = SettingsCore.QTcB;
                ReportSettings.ShowQTcF = SettingsCore.QTcF;
                ReportSettings.ShowRace = SettingsCore.DisplayRace;

                ReportSettings.Speed = (PrintSpeed)SettingsCore.Rate;

                if (SettingsCore.Order == Enumeration.LEADS_ORDER.STANDARD)
                    ReportSettings.StandardLeadOrder = true;
                else
                    ReportSettings.StandardLeadOrder = false;

                // Colour mode takes both grid colours from the print colour settings.
                // Black-and-white mode takes them from the wallpaper B/W settings. The int values
                // are passed to Color.FromArgb, so they are read as packed ARGB.
                if (SettingsCore.GridColor == GRID_COLOR.COLOR)
                {
                    ReportSettings.ColorRender = true;
                    ReportSettings.ColorGrid1mm = System.Drawing.Color.FromArgb(SettingsCore.PrintColorGrid);
                    ReportSettings.ColorGrid5mm = System.Drawing.Color.FromArgb(SettingsCore.PrintColorGridHi);
                }
                else
                {
                    ReportSettings.ColorRender = false;
                    ReportSettings.ColorGrid1mm = System.Drawing.Color.FromArgb(SettingsCore.WallpaperBWGrid);
                    ReportSettings.ColorGrid5mm = System.Drawing.Color.FromArgb(SettingsCore.WallpaperBWGridHi);
                }
                ReportSettings.AttachMedianPage = SettingsCore.AttachMedianPage;
            }
            else
            {
                // il valore zero presupponebbe il defauolt del tag pdf ma non sarebbe corretto il valore deve essere calcolato
                ReportSettings.Gain = (PrintGain)((Int32)SettingsCore.Gain);

                ReportSettings.Grid = (GridSettings)SettingsCore.PrintGrid;

                ReportSettings.LayoutName = PDFHelper.ParsePDFLeadView(SettingsCore.PrintView);

                // Not supportable in android + to avoid test negative value
                ReportSettings.RhythmLead = new ECG.SCPDefs.LEAD?[] { Enumeration.LeadFacility.Instance.RhythmLeads[0], Enumeration.LeadFacility.Instance.RhythmLeads[1], Enumeration.LeadFacility.Instance.RhythmLeads[2] };

                ReportSettings.ShowInterp = true;

                if (SettingsCore.AccessionNumber != 0)
                    ReportSettings.ShowAccessionNumber = true;
                else
                    ReportSettings.ShowAccessionNumber = false;

                ReportSettings.ShowQTcB = SettingsCore.QTcB;
                ReportSettings.ShowQTcF = SettingsCore.QTcF;
                ReportSettings.ShowRace = SettingsCore.DisplayRace;
                ReportSettings.Speed = (PrintSpeed)(SettingsCore.PrintRate);

                if (SettingsCore.Order == Enumeration.LEADS_ORDER.STANDARD)
                    ReportSettings.StandardLeadOrder = true;
                else
                    ReportSettings.StandardLeadOrder = false;

                if (SettingsCore.GridColor == GRID_COLOR.COLOR)
                {
                    ReportSettings.ColorRender = true;
                    ReportSettings.ColorGrid1mm = System.Drawing.Color.FromArgb(SettingsCore.PrintColorGrid);
                    ReportSettings.ColorGrid5mm = System.Drawing.Color.FromArgb(SettingsCore.PrintColorGridHi);
                }
                else
                {
                    ReportSettings.ColorRender = false;
                    ReportSettings.ColorGrid1mm = System.Drawing.Color.FromArgb(SettingsCore.WallpaperBWGrid);
                    ReportSettings.ColorGrid5mm = System.Drawing.Color.FromArgb(SettingsCore.WallpaperBWGridHi);
                }
                ReportSettings.AttachMedianPage = SettingsCore.AttachMedianPage;
            }

            // 50 mm/s is downgraded for certain layouts. For example, if PrintRate maps to
            // SPEED_50 and PrintView is PRINT_V, Speed becomes SPEED_25. The check uses the same
            // view property that chose the layout in that branch.
            if (ReportSettings.Speed == PrintSpeed.SPEED_50)
            {
                if (Auto10sec == false)
                {
                    if ((SettingsCore.PrintView == LEADS_VIEW.LEAD_1_TREND) ||
                        (SettingsCore.PrintView == LEADS_VIEW.LEADS_AVM) ||
                        (SettingsCore.PrintView == LEADS_VIEW.PRINT_MUSE_D3A3) ||
                        (SettingsCore.PrintView == LEADS_VIEW.PRINT_V) ||
                        (SettingsCore.PrintView == LEADS_VIEW.PRINT_V2) ||
                        (SettingsCore.PrintView == LEADS_VIEW.PRINT_V3))
                    {
                        myLogger.Debug("set to 25mm/s for compatibility with Cyrinor.PDF");
                        ReportSettings.Speed = PrintSpeed.SPEED_25;
                    }
                }
                else if (Auto10sec == true)
                {
                    // The same list of layouts as the non-Auto10sec branch, checked against View
                    // instead of PrintView; LEADS_AVM appears twice.
                    if ((SettingsCore.View == LEADS_VIEW.LEAD_1_TREND) ||
                        (SettingsCore.View == LEADS_VIEW.LEADS_AVM) ||
                        (SettingsCore.View == LEADS_VIEW.LEADS_AVM) ||
                        (SettingsCore.View == LEADS_VIEW.PRINT_MUSE_D3A3) ||
                        (SettingsCore.View == LEADS_VIEW.PRINT_V) ||
                        (SettingsCore.View == LEADS_VIEW.PRINT_V2) ||
                        (SettingsCore.View == LEADS_VIEW.PRINT_V3))
                    {
                        myLogger.Debug("set to 25mm/s for compatibility with Cyrinor.PDF");
                        ReportSettings.Speed = PrintSpeed.SPEED_25;
                    }
                }
            }
            // These fields do not depend on Auto10sec; they are copied after the speed adjustment.
            ReportSettings.Font = SettingsCore.FontPDF;
            ReportSettings.BoldFont = SettingsCore.FontBoldPDF;
            ReportSettings.ShowReportStatus = SettingsCore.PrintRecordStatus;
            ReportSettings.LPFilterFreq = (LPPrint)SettingsCore.FilterMuscolar;
            ReportSettings.CopiesNumber = (Int16)SettingsCore.ExtraCopies;
            ReportSettings.DpiPrintToImage = (UInt16)SettingsCore.DpiPrintToImage;
            ReportSettings.ShowSecondsInTimestamp = SettingsCore.ShowSecondsInTimestamp;
            ReportSettings.RemoveEmptyFields = SettingsCore.RemoveEmptyFieldsPdf;

            string pathecgserver = ConfigurationManager.AppSettings["PATH_CONF"];
            SettingsCore.CheckPath(ref pathecgserver, PATH_TYPE_OUTPUT.PATH_TEST_FILE);

            // A blob with zero or one byte is rejected just like a null blob. The check runs
            // before the "printing" popup and before the task is started, so nothing is queued for
            // such an exam.
            if (exam.ScpBlob == null || exam.ScpBlob.Length <= 1)
            {
                myLogger.Error("exam.ScpBlob == null");
                ma.ShowPopUp(LOG_LEVEL.STATE, ResourceLocalizer.LocalizeString("touchplugmanager.GenericError"), true);
                return;
            }
            ma.ShowPopUp(LOG_LEVEL.MESSAGE, ResourceLocalizer.LocalizeString("system.printing"), true, false);
            Task.Run(() =>
            {
                // WaitOne and ReleaseMutex run on the same thread-pool thread inside this lambda,
                // which a Mutex requires because a thread must own it to release it.
                _mutex.WaitOne();
                // Stays false only when a PDFException or some other non-ApplicationException
                // escapes. In that case the finally block shows the generic printer-error popup.
                // Success and ApplicationException both set it true, and ApplicationException
                // shows its own message.
                bool checkPrinter = false;
                try
                {
                    ScpToPrintPdf(exam, Auto10sec, ma);
                    checkPrinter = true;
                }
                catch (ApplicationException ex)
                {
                    checkPrinter = true;
                    // The exception message is appended to "ThermalPrinterError_" to form the
                    // localization key. When PDFHelper.New fails, the key therefore ends with
                    // "PDFHelper.New error in ScpToPdf method".
                    ma.ShowPopUp(LOG_LEVEL.STATE, ResourceLocalizer.LocalizeString("system.printer_notfound")+ ":" + ResourceLocalizer.LocalizeString("ThermalPrinterError_" + ex.Message), true);
                    ma.AlarmPlay(SettingsCore.Alarms);
                    myLogger.Error(ex.ToString());
                }
                catch (PDFException ex)
                {
                    myLogger.Error(ex);       
                }
                catch (Exception ex)
                {
                    myLogger.Error(ex);
                }
                finally
                {
                    if (!checkPrinter)
                    {
                        string errorMsg=ResourceLocalizer.LocalizeString("system.printer_error");
                        ma.ShowPopUp(LOG_LEVEL.STATE, errorMsg, true);
                        ma.AlarmPlay(SettingsCore.Alarms);
                    }
                    // Released in finally so that a failed job cannot leave later print tasks
                    // waiting forever.
                    _mutex.ReleaseMutex();
                }
            });
            myLogger.Debug("END");
        }

        /// <summary>
        /// Runs on the background task. PDFHelper.New must be called first, because the print
        /// branch reads exam.PdfBlob afterwards.
        /// </summary>
        private static void ScpToPrintPdf(Exam exam, bool Auto10sec, MainFormView ma)
        {
            // A false result is turned into an ApplicationException, which New catches through its
            // ApplicationException handler.
            if (PDFHelper.New(exam, Auto10sec) == false)
                throw new System.ApplicationException("PDFHelper.New error in ScpToPdf method");
            
            if (SettingsCore.SdkVersion > 19)
            {
                // The job name is built by replacing tokens in SettingsCore.Pattern with values
                // from the exam.
                string jobname = Exam.ParseToken(SettingsCore.Pattern, exam);
                var printAdapter = new PdfPrintAdapter(exam.PdfBlob);
                // The print dialog starts with landscape ISO A4 paper and no minimum margins.
                PrintAttributes attributes = new PrintAttributes.Builder().SetMediaSize(PrintAttributes.MediaSize.IsoA4.AsLandscape()).SetMinMargins(PrintAttributes.Margins.NoMargins).Build();
                ma.myPrintManager.Print(jobname, printAdapter, attributes);
            }
            else
            { 
                // On SDK 19 and below the PDF is saved to a file and handed to whichever viewer
                // app answers the intent.
                string pdfPath = ma.SavePdfFile(exam);

                Android.Net.Uri lContentUri = Android.Net.Uri.FromFile(new Java.IO.File(pdfPath));

                Intent lRandomIntent = new Intent(Intent.ActionView);

                lRandomIntent.AddFlags(ActivityFlags.NewTask);
                lRandomIntent.AddFlags(ActivityFlags.NoHistory);
                lRandomIntent.AddFlags(ActivityFlags.SingleTop);
                // SetFlags replaces all earlier flags, while AddFlags adds to them. After these
                // six calls the intent carries only NoHistory and SingleTop.
                lRandomIntent.SetFlags(ActivityFlags.NewTask);
                lRandomIntent.SetFlags(ActivityFlags.NoHistory);
                lRandomIntent.AddFlags(ActivityFlags.SingleTop);

                lRandomIntent.SetDataAndType(lContentUri, "application/pdf");
                ma.StartActivity(lRandomIntent);
            }
        }

        /// <summary>
        /// Walks the installed applications and stops at the first one whose package name is
        /// "com.adobe.reader"; it returns false if none matches.
        /// </summary>
        private static bool IsInstalledAcrobarReader(MainFormView ma)
        {
            bool retValue = false;
            foreach (var packageInfo in ma.PackageManager.GetInstalledApplications(PackageInfoFlags.MetaData))
            {
                if (packageInfo.PackageName == "com.adobe.reader")
                {
                    retValue = true;
                    break;
                }
            }
            return retValue;
        }
    }

    /// <summary>
    /// Feeds an already generated PDF to the Android print framework. The document is never laid
    /// out here; its bytes are copied to the file descriptor the framework supplies.
    /// </summary>
    internal class PdfPrintAdapter : PrintDocumentAdapter
    {
        private static NLog.Logger myLogger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The adapter owns this stream: it is read on every OnWrite and disposed in OnFinish.
        /// </summary>
        private Stream _stream;

        public PdfPrintAdapter(Stream stream)
        {
            _stream = stream;
        }

        /// <summary>
        /// The byte array is wrapped in a MemoryStream, which can seek, so the rewind in OnWrite
        /// works.
        /// </summary>
        public PdfPrintAdapter(byte[] byteArray)
        {
            _stream=new MemoryStream(byteArray);
        }

        /// <summary>
        /// Only pages and cancellationSignal are ignored here; the whole stream is written and all
        /// pages are reported as done.
        /// </summary>
        public override void OnWrite(PageRange[] pages, Android.OS.ParcelFileDescriptor destination, Android.OS.CancellationSignal cancellationSignal, WriteResultCallback callback)
        {
            myLogger.Info("BEGIN");

            Stream input = _stream;
            Java.IO.OutputStream output = null;
            bool writeFailed = false;
            try
            {
                output = new Java.IO.FileOutputStream(destination.FileDescriptor);
                byte[] buf = new byte[1024];
                // Rewinding means every OnWrite call sends the document from its first byte. If
                // the stream cannot seek, setting Position throws, and the catch block reports the
                // write as failed.
                input.Position = 0;
                int bytesRead;
                // Copies in 1024-byte chunks until Read returns 0 at the end of the stream.
                while ((bytesRead = input.Read(buf, 0, 1024)) > 0)
                    output.Write(buf, 0, bytesRead);
            }
            catch (System.Exception ex)
            {
                myLogger.Error(ex);
                writeFailed = true;
                callback.OnWriteFailed(ex.ToString());
            }
            finally
            {
                if (output != null) 
                    output.Close();
                // OnWriteFinished is reached through finally, but only when OnWriteFailed has not
                // been reported.
                if (!writeFailed)
                    callback.OnWriteFinished(new PageRange[] { PageRange.AllPages });
            }
            myLogger.Trace("END");
        }
        public override void OnFinish()
        {
            // After this, the stream is disposed, so later writes through this adapter would fail.
            _stream.Dispose();

            base.OnFinish();
        }

        public override void OnLayout(PrintAttributes oldAttributes, PrintAttributes newAttributes, Android.OS.CancellationSignal cancellationSignal, LayoutResultCallback callback, Android.OS.Bundle extras)
        {
            myLogger.Info("BEGIN");

            // A cancelled layout is reported back to the framework and no document info is sent.
            if (cancellationSignal.IsCanceled)
            {
                callback.OnLayoutCancelled();
                return;
            }
            // The document info gives the name "ecg.pdf" and the Document content type, with no
            // page count set.
            PrintDocumentInfo pdi = new PrintDocumentInfo.Builder("ecg.pdf")
            .SetContentType(PrintContentType.Document)
            .Build();

            // true tells the framework the layout changed, so it asks for the content again
            // through OnWrite.
            callback.OnLayoutFinished(pdi, true);
            myLogger.Trace("BEGIN");

        }

    }
}
