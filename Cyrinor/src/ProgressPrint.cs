/*
 * Prints queued jobs from a background thread. AddNewJob puts a job in a locked queue that numbers
 * it, updates the view's print counter and sets MainFormView.waitHandleProgressPrint. Start
 * creates the print document, calls Print while jobs remain and then waits on the handle. Page
 * sizes are given in hundredths of an inch, and the plot area is sized in pixels from the
 * calibrated pixels per millimetre.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using NLog;
using Cyrinor.database;
using Cyrinor.views;
using Cyrinor.Localization;
using static Cyrinor.Enumeration;

using Android.Content;
using Android.OS;
using Android.Print;

using Android.App;
using Android.Graphics;
using Android.Graphics.Pdf;

namespace Cyrinor
{
    /// <summary>
    /// Dequeue, Enqueue and Any hide the base Queue members and lock the queue object; they apply
    /// only when called through this type.
    /// </summary>
    [Obfuscation(Feature = "all", Exclude = true)]
    internal class PrintJobQueue : Queue<PrintJob>
    {
        public PrintJobQueue()
        {
        }
        private Int16 _pageNumber;
        public Int16 PageNumber { get { return _pageNumber; } }
        /// <summary>
        /// On an empty queue it returns a new PrintJob instead of throwing, so the page handler and
        /// the error path in Start can dequeue without checking first.
        /// </summary>
        public PrintJob Dequeue()
        {
            lock (this)
            {
                if (Count == 0)
                {
                    return new PrintJob();
                }
                return base.Dequeue();
            }
        }
        /// <summary>
        /// The page number only grows, so PageNumber is the total enqueued since creation: after
        /// three jobs it is 3 even if all of them have printed.
        /// </summary>
        public void Enqueue(PrintJob job)
        {
            _pageNumber++;
            job.PageNumber = _pageNumber;
            lock (this)
            {
                base.Enqueue(job);
            }
        }
        public bool Any()
        {
            lock (this)
            {
                if (Count == 0)
                {
                    return false;
                }
                return true;
            }
        }
    }

    [Obfuscation(Feature = "all", Exclude = true)]
    public class ProgressPrintNew
    {
        /// <summary>
        /// The HINCH values are hundredths of an inch, millimetres / 25.4 × 100: the 190 mm
        /// printable width is about 748.03, the A4 width about 826.77 and the 40 mm header about
        /// 157.48.
        /// </summary>
        public const int PRINT_HEADER_FULL_MM=40;
        public const float PRINT_WIDTH_HINCH = 190 / 25.4f * 100;
        public const float PRINT_HEIGHT_HINCH = 255 / 25.4f* 100;
        public const float PRINT_HEADER_FULL_HINCH = PRINT_HEADER_FULL_MM / 25.4f * 100; 

        public const int A4_WIDTH_MM = 210;
        public const int A4_HEIGHT_MM = 297;
        public const float A4_WIDTH_HINCH = 210 / 25.4f * 100;
        public const float A4_HEIGHT_HINCH = 297 / 25.4f * 100;
        public const int PRINT_WIDTH_MM=190;
        public const int PRINT_HEIGHT_MM = 255;
        /// <summary>
        /// Width in pixels of the 5 mm calibration mark, set by GetPrintSizePlot.
        /// </summary>
        private int _myPixelCalibrationMark=0;
        public bool Is200pDefaultAndInstalled { get; private set; }

        private Cyrinor.views.MainFormView _mainFormView;
        private bool _stopReally;
        public bool StopReally
        {
            get { return _stopReally; }
        }
        /// <summary>
        /// Checked by Start after its inner print loop and after each wake; a stop while Start is
        /// blocked takes effect only once waitHandleProgressPrint is set.
        /// </summary>
        public bool stop = false;

        private PrintJobQueue _jobs;

        private PrintDocument _printDocument;              

        public ProgressPrintNew(MainFormView View)
        {
            myLogger.Debug("BEGIN");
            _mainFormView = View;
            _jobs = new PrintJobQueue();
            myLogger.Debug("END");
        }
        /// <summary>
        /// The print document prints one queued job per page; its page handler takes the job off
        /// the queue, so a printed job is not printed again.
        /// </summary>
        private void Initialization()
        {            
            _printDocument = new PrintDocument();
            SetPrintPageSize(PaperKind.A4, _printDocument);
            _printDocument.PrintPage += (sender, e) =>
            {
                _jobs.Dequeue();
                PrintPage(sender, null);
            };
        }
        public void AddNewJob(PrintJob job)
        {
            _jobs.Enqueue(job);
            _mainFormView.PrintCounter(_jobs.PageNumber);
            MainFormView.waitHandleProgressPrint.Set();
        }
        /// <summary>
        /// If the wait handle is missing, realtime printing is switched off in the settings and the
        /// method returns before the loop.
        /// </summary>
        public void Start()
        {
            myLogger.Debug("BEGIN");

            Initialization();
            if (MainFormView.waitHandleProgressPrint == null)
            {
                myLogger.Error("waitHandleProgressPrint == null");
                SettingsCore.RealtimePrint = false;
                return;
            }
            while (!stop)
            {
                // Both exception types raise a popup and an alarm. An ApplicationException also
                // drops the current job so the next one is tried; any other exception leaves it
                // queued, and it is printed again after the one-second pause.
                while (_jobs.Any())
                {
                    try
                    {
                        _printDocument.Print();
                        myLogger.Trace("_printDocument.Print()");
                    }
                    catch (ApplicationException e)
                    {
                        _mainFormView.ShowPopUp(LOG_LEVEL.WARNING, ResourceLocalizer.LocalizeString("system.printer_notfound") + ":" + ResourceLocalizer.LocalizeString("ThermalPrinterError_" + e.Message), true);
                        _mainFormView.AlarmPlay(SettingsCore.Alarms);
                        myLogger.Error(e.ToString());
                        _jobs.Dequeue();
                    }
                    catch (Exception e)
                    {
                        string message = ResourceLocalizer.LocalizeString("system.printer_error");
                        _mainFormView.ShowPopUp(LOG_LEVEL.WARNING, message, true);
                        _mainFormView.AlarmPlay(SettingsCore.Alarms);
                        myLogger.Error(e.ToString());
                    }
                    System.Threading.Thread.Sleep(1000);
                }
                if (stop)
                    break;
                MainFormView.waitHandleProgressPrint.WaitOne();
                if (stop)
                    break;
            }

            _stopReally = true;
            myLogger.Debug("END");
        }

        public void PrintPage(object sender, PdfDocument e)
        {
            myLogger.Debug("BEGIN");

            myLogger.Debug("END");
        }
        
        /// <summary>
        /// Plot rectangle in pixels for a landscape page: its width comes from the 255 mm height
        /// and its height from the 190 mm width, and it is shifted right and narrowed by the 5 mm
        /// mark. With 4 pixels per mm the page is 1020 × 760 with a mark of 20, giving (20, 0,
        /// 1000, 760). The full rectangle is also stored in _mySizePrint.
        /// </summary>
        private System.Drawing.Rectangle GetPrintSizePlot(PaperKind paperKind)
        {        

            DIMENSIONANDTIME dim = SettingsCore.DimAndTimePrint;

            int sizePortrait = (int)Math.Round(PRINT_WIDTH_MM * dim.pixelX1mm);
            int sizeLandscape = (int)Math.Round(PRINT_HEIGHT_MM  * dim.pixelX1mm);

            int offsetHeader = (int)Math.Round(PRINT_HEADER_FULL_MM * dim.pixelX1mm);
            offsetHeader = 0;

            int x = 0;
            int y = 0 ;

            _myPixelCalibrationMark = (int)Math.Round(5*dim.pixelX1mm);

            _mySizePrint = new System.Drawing.Rectangle(x, y + offsetHeader, sizeLandscape, sizePortrait);
            return new System.Drawing.Rectangle(_mySizePrint.X+_myPixelCalibrationMark, _mySizePrint.Y, _mySizePrint.Width-_myPixelCalibrationMark, _mySizePrint.Height);
        }
        private void SetPrintPageSize(PaperKind paperKind, PrintDocument printDocument)
        {
        }

        private System.Drawing.Rectangle _mySizePrint = System.Drawing.Rectangle.Empty;
        private void setPrintLeads(Android.Graphics.Pdf.PdfDocument.Page xGraphics, Dictionary<int, List<System.Drawing.PointF>> points)
        {
        }
        private static void setPrintHeader(Android.Graphics.Pdf.PdfDocument.Page xGraphics, Exam exam)
        {
        }
        private static void setPrintFooter(Android.Graphics.Pdf.PdfDocument.Page xGraphics, Exam exam, int pageNumber)
        {
        }
        private static Logger myLogger = LogManager.GetLogger("default");
    }
}
