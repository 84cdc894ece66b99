/*
 * Drives the main activity's screen changes between archive search, the acquired and confirm
 * views, review and exit, and saves an exam as an SCP record, a database row and optional SCP and
 * PDF files. Handlers swap the content of the main form's top, center and bottom frames and set
 * SettingsCore.Screen, which later handlers read to decide whether to act or where to return. They
 * share myDatabaseExam (the exam being shown), the sample buffer bufSamplesACHP10s, the display
 * myDisplay and the button bar myButton. SaveExam runs the save steps in order: SCP New or Update,
 * database New or Update, optional SCP file, auto-send, then a PDF built either in the call or by
 * signalling a background save.
 */
using Cyrinor.controls;
using Cyrinor.database;
using Cyrinor.ECG.SCPDefs;
using Cyrinor.Localization;
using Cyrinor.pdf;
using Cyrinor.scp;
using Cyrinor.uicontrols;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using static Cyrinor.ECG.SCPDefs.LEAD;
using Enumeration = Cyrinor.Enumeration;
using Android;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using SDP = Cyrinor.ECG.SCPDefs;
using System.Windows.Markup;
using Android.Views;
using static Cyrinor.Enumeration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Android.Content;
using Xamarin.Forms.Internals;
using Xamarin.Essentials;
using Android.Net;
using Application = Android.App.Application;

#pragma warning disable CA1416 // This call site is reachable on all platforms. 'FormReadOnlyRequired' is unsupported on: 'android' 23.0 and before

namespace Cyrinor.views
{
    /// <summary>
    /// Class MainFormView
    /// </summary>
    public partial class MainFormView : Xamarin.Forms.Platform.Android.FormsApplicationActivity
    {
        /// <summary>
        /// Opens the archive page built from every exam in the database. In ACQUIRED or MAN it
        /// narrows the list to the current patient.
        /// </summary>
        public void SEARCHEvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");

            myButton.IsEnabled = false;

            // A new PageArchiveView is built on each call, so no filter or selection carries over
            // from an earlier search.
            ObservableCollection<IExam> exams = new ObservableCollection<IExam>(DatabaseHelper.SelectAll_Exams());
            myArchive = new PageArchiveView(new cntArchive());
            myArchive.Exams = exams;
            // The single | evaluates both comparisons, but the result is the same as ||.
            if (SettingsCore.Screen == Enumeration.SCREEN.ACQUIRED | SettingsCore.Screen == Enumeration.SCREEN.MAN)
            {
                //Smart filter
                Exam exam = myPatientRegistry.Exam;
                // Picks the first nonblank of patient id, last name and first name, trimmed. For
                // example, a blank id and a nonblank last name filter by the last name. If all
                // three are blank, Filter receives an empty token.
                string token = string.Empty;
                if (exam.PatientId.Trim() != string.Empty)
                {
                    token = exam.PatientId.Trim();
                }
                else if (exam.Lastname.Trim() != string.Empty)
                {
                    token = exam.Lastname.Trim();
                }
                else if (exam.Firstname.Trim() != string.Empty)
                {
                    token = exam.Firstname.Trim();
                }
                myArchive.Filter(token);
            }
            string mess_search = ResourceLocalizer.LocalizeString("mainformview.search");
            myTop.SetMessage(Enumeration.LOG_LEVEL.DEBUG, mess_search);
            // Restores the normal top row height, which RELOADACQUIREDEvent raises to
            // TOP_ACQUIRED_HEIGHT, and puts the archive in the center frame.
            myMainForm.myGrid.RowDefinitions[0].Height = TOP_NORMAL_HEIGHT;
            myMainForm.frmCenter.Content = myArchive;
            myMainForm.frmBottom.Content = myBottom;
            myButton.ChangeButton(Enumeration.SCREEN.SEARCH);

            myLogger.Debug("END");
        }

        /// <summary>
        /// Copies the confirm dialog's exam back as the current exam and records whether it is
        /// confirmed. It then returns to the acquired screen and, when still there, stores the
        /// report and optionally saves.
        /// </summary>
        public void CONFIRMEvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");

            // The low-pass filter is written from the muscle filter setting in both branches
            // below. It keeps the filter type already stored in PrintOutInfo.
            myDialog.Exam.PrintOutInfo.SetLPFilt(Utilities.ConvertFromSCPMFG(SettingsCore.FilterMuscolar), myDialog.Exam.PrintOutInfo.LPFlt_Type);
            // A nonblank physician marks the exam CONFIRMED and snapshots the current gain, speed,
            // layout with its three rhythm leads, and lead order. A blank physician clears all of
            // these to null and marks it UNCONFIRMED.
            if (myDialog.Exam.Physician.Trim() != string.Empty)
            {
                myLogger.Info("Save PrintOut information for CONFIRMED");
                myDialog.Exam.PrintOutInfo.SetGain((short)SettingsCore.Gain);
                myDialog.Exam.PrintOutInfo.SetSpeed((short)SettingsCore.Rate);
                myDialog.Exam.PrintOutInfo.SetLayout(Utilities.ConvertFromSCPMFG(SettingsCore.View), Enumeration.LeadFacility.Instance.RhythmLeads[0], Enumeration.LeadFacility.Instance.RhythmLeads[1], Enumeration.LeadFacility.Instance.RhythmLeads[2]);
                // The flag passed is the negation of IsCabrera, so it is true whenever the Cabrera
                // lead order is off.
                myDialog.Exam.PrintOutInfo.SetLeadOrder(!Enumeration.LeadFacility.Instance.IsCabrera);
                myDialog.Exam.Confirmed = Enumeration.EXAM_STATUS.CONFIRMED;
            }
            else
            {
                myLogger.Info("Reset PrintOut information for UNCONFIRMED");
                myDialog.Exam.PrintOutInfo.SetGain(null);
                myDialog.Exam.PrintOutInfo.SetSpeed(null);
                myDialog.Exam.PrintOutInfo.SetLayout(null, null, null, null);
                myDialog.Exam.PrintOutInfo.SetLeadOrder(null);
                myDialog.Exam.Confirmed = Enumeration.EXAM_STATUS.UNCONFIRMED;
            }
            //Physician or (Overall!=myDatabaseExam.Overall or Conclusion!=myDatabaseExam.Conclusion)
            bool update = false;
            // ConfirmDate changes only when the physician, overall or conclusion differs from the
            // exam held before this dialog. Editing other fields leaves the earlier date in place.
            if (myDialog.Exam.Physician != myDatabaseExam.Physician)
            {
                update = true;
            }
            if (myDialog.Exam.Overall != myDatabaseExam.Overall)
            {
                update = true;
            }
            if (myDialog.Exam.Conclusion != myDatabaseExam.Conclusion)
            {
                update = true;
            }
            if (update)
            {
                myDialog.Exam.ConfirmDate = DateTime.Now;
            }

            // From here the dialog's exam object is the current exam. Clearing IsSaved makes the
            // save button show unsaved and lets the AutoSaveLocal check below fire.
            myDatabaseExam = myDialog.Exam;
            myAcquired.Exam = myDatabaseExam;
            myDatabaseExam.IsSaved = false;
            // ACQUIREDEvent runs before the screen test, so the test sees whatever screen that
            // call leaves set.
            ACQUIREDEvent(null, null);
            if (SettingsCore.Screen == Enumeration.SCREEN.ACQUIRED)
            {
                // SaveScp's result is not checked. The local save then runs only if auto-save is
                // on and the exam still reports unsaved.
                SaveScp(myDatabaseExam);
                if (SettingsCore.AutoSaveLocal & myDatabaseExam.IsSaved == false)
                {
                    SAVEEvent(this, e);
                }
            }
            myLogger.Debug("END");
        }
        /// <summary>
        /// Disables the Force button and sets heart.forceAcquisition. It also marks the current
        /// exam as a QA override so the forced acquisition is recorded on it.
        /// </summary>
        public void FORCEEvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");
            myButton.btnForce_enable = false;
            heart.forceAcquisition = true;
            myDatabaseExam.IsQAOverride = true;
            myLogger.Debug("END");
        }
        public void GRIDEvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");

            // The sender must be a boxed int holding a grid style. Without a multi-lead display,
            // the style goes to the static DisplayECGsingle.GridType instead.
            SettingsCore.GridStyle = (GRID)(int)sender;
            if (myDisplay != null)
            {
                myDisplay.setGrid(SettingsCore.GridStyle);
            }
            else
            {
                DisplayECGsingle.GridType = SettingsCore.GridStyle;
            }
            myLogger.Debug("END");
        }

        /// <summary>
        /// Applies a gain passed as a boxed double in sender. A null sender re-applies the stored
        /// SettingsCore.Gain, so the 10.0 start value is always replaced.
        /// </summary>
        public void GAINEvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");

            double myGain = 10.0;
            if (sender != null)
            {
                myGain = (double)sender;
            }
            else
            {
                myGain = SettingsCore.Gain;
            }
            SettingsCore.Gain = myGain;
            if (myDisplay != null)
            {
                myDisplay.setGain(myGain);
            }
            else
            {
                DisplayECGsingle.Gain = myGain;
            }
            //Scale position
            if (SettingsCore.Screen == Enumeration.SCREEN.ACQUIRED | SettingsCore.Screen == Enumeration.SCREEN.REVIEW)
            {
                // In ACQUIRED or REVIEW, the scroll is re-applied at the current ScrollX so the
                // view stays in place after rescaling.
                ScrollPosition(PointMouse, (int)this.ProgressBar.myScroll.ScrollX);
            }
            myLogger.Debug("END");
        }
        /// <summary>
        /// Acts only on the CONFIRM screen. It returns to ACQUIRED with the exam summary on top,
        /// the display in the center and the progress bar at the bottom, then sets the save button
        /// caption from IsSaved.
        /// </summary>
        public void RELOADACQUIREDEvent(object sender, EventArgs e)
        {
            if (SettingsCore.Screen != Enumeration.SCREEN.CONFIRM)
            {
                return;
            }
            myLogger.Debug("BEGIN");

            SettingsCore.Screen = Enumeration.SCREEN.ACQUIRED;
            myAcquired.Exam = myDatabaseExam;
            myMainForm.myGrid.RowDefinitions[0].Height = TOP_ACQUIRED_HEIGHT;
            myMainForm.frmTop.Content = myAcquired;
            myMainForm.frmCenter.Content = myDisplay;
            myMainForm.frmBottom.Content = myProgressBar;
            myButton.btnSaveUpdate_caption = myDatabaseExam.IsSaved;

            myLogger.Debug("END");
        }
        /// <summary>
        /// Turns the 10-second sample buffer into an analysed exam. It switches to the print layout
        /// and rate, builds a standard display, creates the SCP record and shows the analysis on
        /// the progress bar. It then auto-prints and auto-saves when the exam is new and of NORMAL
        /// type.
        /// </summary>
        public void ACQUIREDREVISIONEvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");
            myDisplay.setActivityIndicator(true);
            // With ?. a null buffer makes the second test null == 0, which is false, so the |
            // cannot throw. The method stops on a null or empty buffer.
            if (bufSamplesACHP10s == null | bufSamplesACHP10s?.Count() == 0)
            {
                myLogger.Error("bufSample10s == null || bufSample10s.Count = 0");
                return;
            }
            heart.playAuto = true;
            myLogger.Trace("ChangeLayout");
            // The print view and rate are copied into the live settings before
            // CalculateDimensionAndTime and CreateDisplay, so the display is sized for the print
            // layout.
            SettingsCore.View = SettingsCore.PrintView;
            SettingsCore.Rate = SettingsCore.PrintRate;
            CalculateDimensionAndTime();
            myLogger.Trace("CreateDisplay:" + DISPLAY_TYPE.STANDARD.ToString());
            // Screen is set to ANALYZE before the display is built and before ACQUIREDEvent runs,
            // so both see the analyze state.
            SettingsCore.Screen = Enumeration.SCREEN.ANALYZE;
            CreateDisplay(DISPLAY_TYPE.STANDARD, true);
            myDisplay.DisableResize = false;
            ACQUIREDEvent(null, null);
            //Save scp
            if (!SCPHelper.New(myDatabaseExam, bufSamplesACHP10s, Convert.ToBoolean(SettingsCore.Interpretation), EXAM_TYPE.NORMAL))
            {
                myLogger.Error("scp.SCPHelper.New:Id=" + myDatabaseExam.Id.ToString());
                ShowPopUp(Enumeration.LOG_LEVEL.MANDATORY, ResourceLocalizer.LocalizeString("system.scp_creation_failed"), true, false);
            }
            SelectZone(Point.Empty);
            AnalizeAndDisplayOnProgessBar(bufSamplesACHP10s);
            // The acquisition time is taken from the first sample, which the guard above ensures
            // exists.
            myDatabaseExam.TimeOfAcquisition = bufSamplesACHP10s[0].SampleTime;
            myAcquired.Exam = myDatabaseExam;
            // Auto-print and auto-save apply only to exams not yet archived and of NORMAL type.
            // Auto-save passes asyncPdf true, so its PDF is produced through the background save
            // path.
            if ((myDatabaseExam.IsArchived == false & SettingsCore.AutoPrint == true & myDatabaseExam.Type == EXAM_TYPE.NORMAL))
            {
                PRINTEvent(this, null);
            }
            if ((myDatabaseExam.IsArchived == false & SettingsCore.AutoSaveLocal == true & myDatabaseExam.Type == EXAM_TYPE.NORMAL))
            {
                if (SaveExam(myDatabaseExam, bufSamplesACHP10s, Convert.ToBoolean(SettingsCore.Interpretation), true) == false)
                {
                    string strMex = ResourceLocalizer.LocalizeString("system.save_failed");
                    ShowPopUp(Enumeration.LOG_LEVEL.MANDATORY, strMex, true, false);
                }
            }

            // An already archived exam counts as saved without being written again.
            if (myDatabaseExam.IsArchived)
            {
                myDatabaseExam.IsSaved = true;
                myButton.btnSaveUpdate_caption = myDatabaseExam.IsSaved;
            }
            // The progress bar is frozen and resizing is disabled once analysis is complete.
            // Resizing was enabled above only while the display was being built.
            myProgressBar.Freeze = true;
            myDisplay.setActivityIndicator(false);
            myDisplay.DisableResize = true;
            myLogger.Debug("END");
        }
        /// <summary>
        /// Opens the selected archived exam for viewing. It returns early unless the screen is
        /// ARCHIVE, an item is selected, and that item is archived.
        /// </summary>
        public void VIEWEXAMEvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");
            myLoggerPrivacy.Info("BEGIN");
            // The single | evaluates both sides, so myArchive must be non-null here even when the
            // screen is not ARCHIVE.
            if (SettingsCore.Screen != Enumeration.SCREEN.ARCHIVE | myArchive.SelectedItem == null)
            {
                return;
            }
            // A Clone of the selected item becomes the current exam rather than the list's own
            // object.
            myDatabaseExam = ((Exam)myArchive.SelectedItem).Clone();
            if (myDatabaseExam == null)
            {
                myLogger.Error("myDatabaseExam == null");
                return;
            }
            if (myDatabaseExam.IsArchived == false)
            {
                myLogger.Error("myDatabaseExam.IsArchived == false");
                return;
            }
            // All buttons are disabled before ViewAcquiredExamAsync is started.
            myButton.ButtonsAll_enable = false;
                ViewAcquiredExamAsync(DISPLAY_TYPE.STANDARD, true);
            myLogger.Debug("END");
        }
        /// <summary>
        /// Applies a lead layout passed as a boxed int in sender. A null sender re-applies the
        /// stored SettingsCore.View, so the start value 48 is always replaced.
        /// </summary>
        public void LAYOUTEvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");
            int layout = 48;
            if (sender != null)
            {
                layout = (int)sender;
            }
            else
            {
                layout = (int)SettingsCore.View;
            }
            SettingsCore.View = (LEADS_VIEW)layout;
            // The null-conditional call means the layout is still stored when no display exists
            // yet.
            myDisplay?.setLayout(SettingsCore.View);
            // In MAN and ANALYZE the realtime print button is off for the 4x1 and 6x1 layouts and
            // their LONG forms, and on for every other layout. Other screens leave the button as
            // it is.
            if (SettingsCore.Screen == Enumeration.SCREEN.MAN)
            {
                if (SettingsCore.View == Enumeration.LEADS_VIEW.VIEW_4_1 | SettingsCore.View == Enumeration.LEADS_VIEW.VIEW_6_1 | SettingsCore.View == Enumeration.LEADS_VIEW.VIEW_4_1_LONG | SettingsCore.View == Enumeration.LEADS_VIEW.VIEW_6_1_LONG)
                {
                    myButton.btnPrintRealtime_enable = false;
                }
                else
                {
                    myButton.btnPrintRealtime_enable = true;
                }
            }
            if (SettingsCore.Screen == Enumeration.SCREEN.ANALYZE)
            {
                if (SettingsCore.View == Enumeration.LEADS_VIEW.VIEW_4_1 | SettingsCore.View == Enumeration.LEADS_VIEW.VIEW_4_1_LONG | SettingsCore.View == Enumeration.LEADS_VIEW.VIEW_6_1 | SettingsCore.View == Enumeration.LEADS_VIEW.VIEW_6_1_LONG)
                {
                    myButton.btnPrintRealtime_enable = false;
                }
                else
                {
                    myButton.btnPrintRealtime_enable = true;
                }
            }
            //Scale position
            if (SettingsCore.Screen == Enumeration.SCREEN.ACQUIRED | SettingsCore.Screen == Enumeration.SCREEN.REVIEW)
            {
                ScrollPosition(PointMouse, (int)this.ProgressBar.myScroll.ScrollX);
            }
            myLogger.Debug("END");
        }
        /// <summary>
        /// Writes a PDF held in a memory stream to PathPdf, named from the settings pattern parsed
        /// against the exam with ".pdf" added. It returns the full path, or an empty string if the
        /// directory check fails or writing throws.
        /// </summary>
        public string SavePdfFile(Exam exam, MemoryStream stream)
        {
            myLogger.Debug("BEGIN");
            string filePath = string.Empty;
            string path = SettingsCore.PathPdf;
            string filename = string.Empty;
            if (SettingsCore.CheckDirectory(path, true) == false)
            {
                return string.Empty;
            }
            // The path and filename are joined by plain concatenation, so PathPdf must already end
            // with a separator.
            filename = Exam.ParseToken(SettingsCore.Pattern, exam) + ".pdf";
            FileStream file = null;
            BinaryWriter writer = null;
            try
            {
                // File.Create overwrites any existing file of that name, so two exams whose
                // pattern gives the same name replace each other.
                file = File.Create(path + filename, 2048);
                stream.WriteTo(file);
                filePath = path + filename;
                myLogger.Debug("SavePdfFile:" + file.Name);
            }
            catch (Exception e)
            {
                myLogger.Error("SavePdfFile:" + e.ToString());
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
                if (file != null)
                {
                    file.Close();
                }
            }
            myLogger.Debug("END");
            return filePath;
        }
        /// <summary>
        /// Writes exam.PdfBlob to the same pattern-named file as the overload above. It returns the
        /// full path, or an empty string on a directory or write failure.
        /// </summary>
        public string SavePdfFile(Exam exam)
        {
            myLogger.Debug("BEGIN");
            string filePath = string.Empty;
            string path = SettingsCore.PathPdf;
            string filename = string.Empty;
            if (SettingsCore.CheckDirectory(path, true) == false)
            {
                return string.Empty;
            }
            filename = Exam.ParseToken(SettingsCore.Pattern, exam) + ".pdf";
            FileStream file = null;
            BinaryWriter writer = null;
            try
            {
                file = File.Create(path + filename, 2048);
                writer = new BinaryWriter(file);
                writer.Write(exam.PdfBlob);
                // The path is assigned only after the write succeeds, so an exception leaves the
                // returned value empty.
                filePath = path + filename;
                myLogger.Debug("SavePdfFile:" + file.Name);
            }
            catch (Exception e)
            {
                myLogger.Error("SavePdfFile:" + e.ToString());
            }
            finally
            {
                // Closing the BinaryWriter also closes the FileStream under it; closing the stream
                // again afterwards has no further effect.
                if (writer != null)
                {
                    writer.Close();
                }
                if (file != null)
                {
                    file.Close();
                }
            }
            myLogger.Debug("END");
            return filePath;
        }
        /// <summary>
        /// Writes exam.ScpBlob to PathScp under the pattern-derived name with ".scp". It returns
        /// true on success.
        /// </summary>
        private bool SaveScpFile(Exam exam)
        {
            myLogger.Debug("BEGIN");
            bool ret = false;
            string path = SettingsCore.PathScp;
            string filename = string.Empty;
            if (SettingsCore.CheckDirectory(path, true) == false)
            {
                return ret;
            }
            filename = Exam.ParseToken(SettingsCore.Pattern, exam) + ".scp";
            FileStream file = null;
            BinaryWriter writer = null;
            try
            {
                // FilenameScp is set before the file is created so the exam records the path. The
                // catch clears it again, so a failed write leaves no path on the exam.
                exam.FilenameScp = path + filename;
                file = File.Create(exam.FilenameScp, 2048);
                writer = new BinaryWriter(file);
                // A null blob still produces an empty file and returns true.
                if (exam.ScpBlob != null)
                {
                    writer.Write(exam.ScpBlob);
                }
                myLogger.Debug("SaveScpFile:" + file.Name);
                ret = true;
            }
            catch (Exception e)
            {
                myLogger.Error("SaveScpFile:" + e.ToString());
                exam.FilenameScp = string.Empty;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
                if (file != null)
                {
                    file.Close();
                }
            }
            myLogger.Debug("END");
            return ret;
        }
        /// <summary>
        /// Same as the overload below, with the output file name discarded.
        /// </summary>
        public bool SavePdf(Exam exam, bool Auto10sec, bool saveOnDisk)
        {
            string filename = string.Empty;
            return SavePdf(exam, Auto10sec, saveOnDisk, out filename);
        }
        /// <summary>
        /// Builds the PDF for the exam with PDFHelper.New and, when saveOnDisk is set, writes it
        /// with SavePdfFile. The return value reflects only PDF creation: a failed disk write
        /// leaves fileName empty but still returns true.
        /// </summary>
        public bool SavePdf(Exam exam, bool Auto10sec, bool saveOnDisk, out string fileName)
        {
            myLogger.Debug("BEGIN");

            bool ret = true;
            fileName = string.Empty;
            //Save PDF
            if (PDFHelper.New(exam, Auto10sec) == false)
            {
                myLogger.Error("scp.PDFHelper.New");
                ret = false;
            }
            //Save pdf to disk
            if (ret)
            {
                if (saveOnDisk)
                {
                    fileName = SavePdfFile(exam);
                }
            }
            myLogger.Debug("END");
            return ret;
        }
        /// <summary>
        /// Stores the confirm report into the SCP record without auto-interpretation, using samples
        /// read back from the exam with GetCampiones rather than the live buffer. A record not yet
        /// archived is created; an archived one is updated.
        /// </summary>
        private bool SaveScp(Exam exam)
        {
            myLogger.Debug("BEGIN");

            // The guard tests the shared field myDatabaseExam rather than the argument.
            // CONFIRMEvent passes that same object.
            if (myDatabaseExam.ScpBlob == null)
            {
                return false;
            }
            List<Campione> sampleFiltered = SCPHelper.GetCampiones(exam);

            if (exam.IsArchived == false)
            {
                //Save SCP for CONFIRM-
                if (SCPHelper.New(exam, sampleFiltered, false, EXAM_TYPE.NORMAL) == false)
                {
                    myLogger.Error("scp.SCPHelper.New:Id=" + exam.Id.ToString());
                    return false;
                }
            }
            else
            {
                //Update confirm report to SCP-
                if (SCPHelper.Update(exam, sampleFiltered, false) == false)
                {
                    myLogger.Error("scp.SCPHelper.Update:Id=" + exam.Id.ToString());
                    return false;
                }
            }

            myLogger.Debug("END");
            return true;
        }
        /// <summary>
        /// Persists an exam step by step. First the SCP record, then the database row, then an
        /// optional SCP file, auto-send, and finally the PDF. Any failed step returns false at
        /// once, so later steps are skipped and myDatabaseExamLast keeps its earlier value.
        /// </summary>
        public bool SaveExam(Exam exam, List<Campione> sampleFiltered, bool saveAutoInterpretation, bool asyncPdf)
        {
            myLogger.Debug("BEGIN");
            //Save scp
            if (exam.IsArchived == false)
            {
                if (SCPHelper.New(exam, sampleFiltered, saveAutoInterpretation, EXAM_TYPE.NORMAL) == false)
                {
                    myLogger.Error("scp.SCPHelper.New:Id=" + exam.Id.ToString());
                    return false;
                }
            }
            else
            {
                if (SCPHelper.Update(exam, sampleFiltered, saveAutoInterpretation) == false)
                {
                    myLogger.Error("scp.SCPHelper.Update:Id=" + exam.Id.ToString());
                    return false;
                }
            }
            //Save  database
            if (exam.IsArchived == false)
            {
                // The database-full check runs only before inserting a new row, not before an
                // update.
                CheckDatabaseIsFull();
                if (DatabaseHelper.New(exam) == false)
                {
                    myLogger.Error("scp.DatabaseHelper.New:Id=" + exam.Id.ToString());
                    return false;
                }
            }
            else
            {
                if (DatabaseHelper.Update(exam) == false)
                {
                    myLogger.Error("scp.DatabaseHelper.Update:Id=" + exam.Id.ToString());
                    return false;
                }
            }
            //Save SCP if specified
            if (SettingsCore.SCP)
            {
                if (SaveScpFile(exam) == false)
                {
                    return false;
                }
            }
            // The auto-send test reads myDatabaseExam's type rather than the exam argument.
            // Without a configured plugin, a warning popup is shown and saving continues.
            if (SettingsCore.AutoSend && myDatabaseExam.Type == EXAM_TYPE.NORMAL)
            {
                if (progressPlugin != null)
                {
                    progressPlugin.AddNewExam(exam);
                }
                else
                {
                    myLogger.Warn("progressPlugin == null");
                    ShowPopUp(Enumeration.LOG_LEVEL.WARN, ResourceLocalizer.LocalizeString("touchplugmanager.noconfiguration"), true, false);
                }
            }            
            //Save pdf            
            //Save pdf to disk
            if (exam.Type == EXAM_TYPE.NORMAL)
            {
                // In the synchronous branch SavePdf's result is ignored, so a PDF failure still
                // lets the method return true. In the asynchronous branch the PDF is not built in
                // this call; instead progressSave is flagged for a PDF-only, 10-second save and
                // waitHandleProgressSave is signalled.
                if (asyncPdf == false)
                {
                    string fileName = string.Empty;
                    SavePdf(exam, IsPlayAuto, SettingsCore.PDF, out fileName);
                }
                else
                {
                    //thread Async
                    progressSave.OnlyPdf = true;
                    progressSave.Auto10sec = true;
                    waitHandleProgressSave.Set();
                }
            }
            // A clone of the current exam is kept as the last saved exam only after every earlier
            // step has succeeded.
            myDatabaseExamLast = myDatabaseExam.Clone();
            myLogger.Debug("END");
            return true;
        }
        /// <summary>
        /// Saves the current exam from the save button using the 10-second buffer, with no
        /// auto-interpretation and the background PDF path. A popup reports success or failure.
        /// </summary>
        public void SAVEEvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");
            // LONG exams are not saved through this handler.
            if (myDatabaseExam.Type == EXAM_TYPE.LONG)
            {
                myLogger.Warn("myDatabaseExam.Type == Enumeration.EXAM_TYPE.LONG");
                myLogger.Debug("END");
                return;
            }
            myButton.IsEnabled = false;
            //async thread
            if (SaveExam(myDatabaseExam, bufSamplesACHP10s, false, true) == false)
            {
                string strMex = ResourceLocalizer.LocalizeString("system.save_failed");
                ShowPopUp(Enumeration.LOG_LEVEL.MANDATORY, strMex, true, false);
            }
            else
            {
                string strMex = ResourceLocalizer.LocalizeString("system.save_succesfully");
                ShowPopUp(Enumeration.LOG_LEVEL.INFO, strMex, true, false);
            }
            //If panel Archive reset list for SEARCHEvent
            if (SettingsCore.ScreenPrevious == Enumeration.SCREEN.ARCHIVE)
            {
                listExams = null;
            }

            myButton.IsEnabled = true;
            // The caption follows myDatabaseExam.IsSaved as left by the save helpers, since this
            // method does not set it. The muscle filter button is enabled only when the exam has
            // no artifact flag.
            myButton.btnSaveUpdate_caption = myDatabaseExam.IsSaved;
            myButton.btnMuscolar_enable = !myDatabaseExam.Artifact;
            myLogger.Debug("END");
        }
        /// <summary>
        /// Stops automatic acquisition by setting the screen to NONE and raising heart.stop, with
        /// the buttons disabled.
        /// </summary>
        public void EXITAUTOEvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");
            myButton.IsEnabled = false;
            SettingsCore.Screen = Enumeration.SCREEN.NONE;
            heart.stop = true;

            myLogger.Debug("END");
        }

        public void EXITINTERPRETATIONEvent(object sender, EventArgs e)
        {
            // Leaving the interpretation view goes straight back to the acquired screen.
            ACQUIREDEvent(null, null);
        }

        public void EXITSEARCHEvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");
            // Returns through IDEvent, passing the patient registry's exam as sender.
            IDEvent(myPatientRegistry.Exam, null);
            myLogger.Debug("END");
        }

        public void EXITWORKINGLISTEvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");
            // Same return path as EXITSEARCHEvent.
            IDEvent(myPatientRegistry.Exam, null);
            myLogger.Debug("END");
        }

        /// <summary>
        /// Locks the UI in LOCK_IDLE and asks a question. If the exam is saved, or e is a confirmed
        /// EXIT answer, it asks whether to reset patient data and arms NEW. Otherwise it asks
        /// whether to exit and arms EXIT.
        /// </summary>
        public void EXITREVISIONEvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");
            IsEnabledUI = false;
            SettingsCore.Screen = Enumeration.SCREEN.LOCK_IDLE;

            // e.GetType() is called whenever the exam is unsaved, so e must not be null on that
            // path.
            if (myDatabaseExam.IsSaved || (e.GetType() == typeof(DialogEventsArgs) && ((DialogEventsArgs)e).Events == Enumeration.EVENTS.EXIT && ((DialogEventsArgs)e).AnswerYes))
            {
                myButton.ChangeButton(SettingsCore.Screen, Enumeration.EVENTS.NEW);
                ShowPopUp(Enumeration.LOG_LEVEL.WARN, ResourceLocalizer.LocalizeString("pagedialogview.are_you_sure_reset_patient_data"), false, false);
            }
            else
            {
                myButton.ChangeButton(SettingsCore.Screen, Enumeration.EVENTS.EXIT);
                ShowPopUp(Enumeration.LOG_LEVEL.WARN, ResourceLocalizer.LocalizeString("enumeration.screen.question_are_you_sure_exit"), false, false);
            }

            myLogger.Debug("END");
        }

        /// <summary>
        /// Leaves the acquired screen in zoom selection mode. An archived exam with unsaved changes
        /// is first reloaded from the database; if loading fails, a popup reports it. Where to go
        /// next depends on ScreenPrevious.
        /// </summary>
        public void EXITACQUIREDEvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");
            DisplaySelectionMode = DISPLAY_SELECTIONMODE.ZOOM;
            // == binds tighter than &, so this reads as (not saved) and (archived). Both sides are
            // always evaluated.
            if (myDatabaseExam.IsSaved == false & myDatabaseExam.IsArchived == true)
                {
                if (DatabaseHelper.Load(myDatabaseExam) == false)
                {
                    myLogger.Error("Load:Error:Exam.Id=" + myDatabaseExam.Id.ToString());
                    string strMex = ResourceLocalizer.LocalizeString("system.load_failed");
                    ShowPopUp(Enumeration.LOG_LEVEL.MANDATORY, strMex, true, false);
                }
            }
            switch (SettingsCore.ScreenPrevious)
            {
                // Coming from REVIEW, playback stops, the exam is treated as not archived, and the
                // default view and rate are restored before the exam is reopened in the review
                // display.
                case Enumeration.SCREEN.REVIEW:
                    heart.playAuto = false;
                    myDatabaseExam.IsArchived = false;
                    SettingsCore.Load_View_Default();
                    SettingsCore.Load_Rate_Default();
                    ViewAcquiredExamAsync(DISPLAY_TYPE.REVIEW, true);
                    break;
                case Enumeration.SCREEN.ARCHIVE:
                    EXAMSEvent(null, null);
                    break;
                default:
                    // A null e goes straight to the main screen. An event argument instead locks
                    // the UI and asks whether to reset patient data.
                    if ((e == null))
                    {
                        MAINEvent(null, null);
                    }
                    else
                    {
                        IsEnabledUI = false;
                        SettingsCore.Screen = Enumeration.SCREEN.LOCK_IDLE;
                        myButton.ChangeButton(SettingsCore.Screen, Enumeration.EVENTS.NEW);
                        ShowPopUp(Enumeration.LOG_LEVEL.WARN, ResourceLocalizer.LocalizeString("pagedialogview.are_you_sure_reset_patient_data"), false, false);
                    }
                    break;

            }
            myLogger.Debug("END");
        }
        /// <summary>
        /// ARRHYTHMIAs the event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        public void ARRHYTHMIAEvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");
            // Each call flips the mode, and the caption is set from the new value so both stay in
            // step.
            SettingsCore.ArrhytmiaMode = !SettingsCore.ArrhytmiaMode;
            myButton.btnArrhythmia_caption = SettingsCore.ArrhytmiaMode;
            myLogger.Debug("END");
        }
        /// <summary>
        /// Returns from the patient ID screen to the screen it was opened from. On UPDATE,
        /// ScreenPrevious decides, and an unknown previous screen falls back to MAIN.
        /// </summary>
        public void EXITIDEvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");
            switch (SettingsCore.Screen)
            {
                case Enumeration.SCREEN.REVIEW:
                    REVISIONEvent(null, null);
                    // Resizing is disabled after REVISIONEvent rebuilds the review display.
                    myDisplay.DisableResize = true;
                    break;
                case Enumeration.SCREEN.MAN:
                    MANEvent(null, null);
                    break;
                case Enumeration.SCREEN.ACQUIRED:
                case Enumeration.SCREEN.CONFIRM:
                    ACQUIREDEvent(null, null);
                    break;
                case Enumeration.SCREEN.UPDATE:
                    switch (SettingsCore.ScreenPrevious)
                    {
                        case Enumeration.SCREEN.MAN:
                            MANEvent(null, null);
                            break;
                        case Enumeration.SCREEN.ACQUIRED:
                        case Enumeration.SCREEN.CONFIRM:
                            ACQUIREDEvent(null, null);
                            break;
                        case Enumeration.SCREEN.REVIEW:
                            REVISIONEvent(null, null);
                            break;
                        default:
                            MAINEvent(null, null);
                            break;
                    }
                    break;
                default:
                    MAINEvent(null, null);
                    break;
            }
            myLogger.Debug("END");
        }

        #region "Print RealTime/Release"
        /// <summary>
        /// Shows a wait popup and the activity indicator on the main thread, then runs
        /// ComputeMultiScpToPDFAsync on a worker task with a TIMEOUT_MAX_MS limit. The method
        /// returns before that work ends.
        /// </summary>
        public void StopAndRestartPrintRealtime()
        {
            myLogger.Debug("BEGIN");
            LaunchOnMainThread(() =>
            {
                ShowPopUp(LOG_LEVEL.WAIT, ResourceLocalizer.LocalizeString("system.please_wait_saving"), false, false);
                myDisplay.setActivityIndicator(true);
            });
            Task<bool> taskResult = null;
            Task.Run(() =>
            {
                bool isFaulted = false;
                try
                {
                    taskResult = ComputeMultiScpToPDFAsync(TIMEOUT_MAX_MS);
                    // Wait blocks only the worker task, not the UI thread.
                    taskResult?.Wait();
                    if (taskResult != null && taskResult.IsFaulted)
                    {
                        isFaulted = true;
                        throw taskResult.Exception;
                    }
                }
                catch (Exception e)
                {
                    isFaulted = true;
                    myLogger.Error(e);
                }
                finally
                {
                    // The success popup depends only on the absence of an exception. The bool
                    // result of the task is not inspected.
                    if (!isFaulted)
                    {
                        ShowPopUp(Enumeration.LOG_LEVEL.INFO, ResourceLocalizer.LocalizeString("system.file_saved"), true, false);
                    }
                    else
                    {
                        ShowPopUp(Enumeration.LOG_LEVEL.MANDATORY, ResourceLocalizer.LocalizeString("system.generic_error"), true, false);
                    }
                        // The review range is rebuilt with its second and fifth arguments set to 0
                        // and its other values kept, whether the save succeeded or failed.
                        myProgressBar.ReviewPixelRange = new PIXEL_RANGE(myProgressBar.ReviewPixelRange.ToPx,
                                                            0,
                                                            myProgressBar.ReviewPixelRange.DeltaPx,
                                                            myProgressBar.ReviewPixelRange.ToIdx,
                                                            0,
                                                            myProgressBar.ReviewPixelRange.DeltaIdx);
                    // The indicator is hidden, and END logged, only after the worker finishes, by
                    // posting back to the main thread.
                    LaunchOnMainThread(() =>
                    {
                        myDisplay.setActivityIndicator(false);
                        myLogger.Debug("END");
                    });

                }

            });
        }
        #endregion "Print RealTime/Release"
    }
}
