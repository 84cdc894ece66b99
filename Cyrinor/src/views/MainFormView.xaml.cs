/*
 * Event handlers of the main activity for printing, transmission, popups, settings and the ECG
 * display. They share state through the static SettingsCore, chiefly Screen and RealtimePrint, and
 * through the fields myButton, myDisplay, myProgressBar, myPopUp and myDatabaseExam. Realtime
 * printing is a two-press toggle: the first press records a start pixel and sample index over the
 * acquisition buffer, and the second records the end and builds the output on a background task.
 * The transmission handlers first move to the Dialog screen to ask for confirmation, and are then
 * called again with DialogEventsArgs carrying the answer. DISPLAYEvent and MANEvent stop any HD+
 * device search, then build or reuse the display through CreateDisplay and start the sequence.
 */
using Cyrinor.database;
using Cyrinor.HDplus.Manager;
using Cyrinor.HDplus.Manager.Device;
using Cyrinor.Localization;
using Cyrinor.print;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Point = System.Drawing.Point;
using Image = System.Drawing.Image;
using NLog;

namespace Cyrinor.views
{
    public partial class MainFormView : Xamarin.Forms.Platform.Android.FormsApplicationActivity
    {
        /// <summary>
        /// Quando viene premuto il pulsante sul monitor
        /// </summary>
        /// <param name = "sender" ></ param >
        /// < param name="e"></param>
        [System.Reflection.ObfuscationAttribute(Feature ="all", Exclude = true)]
        public void PRINTREALTIMEEvent(object sender, EventArgs e)
        {
            // Works as a two-press toggle driven by SettingsCore.RealtimePrint. The first press
            // marks where capture starts. The second marks where it ends and runs
            // ComputeMultiScpToPDFAsync in the background.
            myLogger.Debug("BEGIN");

            bool realtimePrint = SettingsCore.RealtimePrint;
            bool isBeforePrintRealtimePressed = true;
            int totSamples = 0;

            // The printer is checked only on the first press, and only when manual print output is
            // not Pdf. On the second press the flag stays true, so the toggle always flips back.
            if (!realtimePrint && SettingsCore.PrintManOutput != Enumeration.PRINT_MAN_OUTPUT.Pdf)
            {
                isBeforePrintRealtimePressed = CheckPrinter();
            }

            if (!realtimePrint)
            {
                // TimeOfPrint is stamped on the first press before the printer result is used, so
                // it is set even when the check fails.
                myDatabaseExam.TimeOfPrint = DateTime.Now;
                if (isBeforePrintRealtimePressed)
                {
                    // Every button except realtime print is locked while capture runs. Its caption
                    // flag stays cleared until the finally block of the second press sets it back.
                    myButton.ButtonsAll_enable = false;
                    myButton.btnPrintRealtime_enable = true;
                    myButton.btnPrintRealtime_caption = false;
                }
                // The buffer count becomes the start pixel, and the Index of the last element
                // becomes the raw start index. Last() throws on an empty buffer, so at least one
                // sample must be buffered. Example: 3000 samples with campioniX1pixel 6 give a
                // start pixel of 500.
                totSamples = bufSamplesACHP.Count;
                int totSamplesRaw = bufSamplesACHP.Last().Index;

                // How many pixels are needed for erase previous time line
                myProgressBar.ReviewPixelRange = new Enumeration.PIXEL_RANGE(
                                    totSamples / SettingsCore.DimAndTimeProgressBar.campioniX1pixel,
                                    0,
                                    0,
                                    totSamplesRaw,
                                    0,
                                    0);

                myLogger.Debug("RealtimePrint=" + myProgressBar.ReviewPixelRange.ToString());

                // If the printer check did not succeed, the flag is not flipped. The next press
                // then repeats this branch and overwrites the start range.
                if (isBeforePrintRealtimePressed)
                {
                    SettingsCore.RealtimePrint = !realtimePrint;
                }

                myLogger.Debug("END");
                return;
            }
            
            // Second press: realtimePrint is true here, so the flag is cleared unconditionally.
            if (isBeforePrintRealtimePressed)
            {
                SettingsCore.RealtimePrint = !realtimePrint;
            }

            // The end of the range comes from the Index of the last buffered sample. The From and
            // Delta fields recorded on the first press are copied unchanged into the new range.
            // Example: last index 9000 with 6 samples per pixel gives an end pixel of 1500.
            int iDataTo = bufSamplesACHP.Last().Index;
            double iPxTo = iDataTo / SettingsCore.DimAndTimeProgressBar.campioniX1pixel;
            myProgressBar.ReviewPixelRange = new Enumeration.PIXEL_RANGE(
                                myProgressBar.ReviewPixelRange.FromPx, iPxTo,
                                myProgressBar.ReviewPixelRange.DeltaPx,
                                myProgressBar.ReviewPixelRange.FromIdx, iDataTo,
                                myProgressBar.ReviewPixelRange.DeltaIdx);

            myLogger.Debug("ReviewPixelRange=" + myProgressBar.ReviewPixelRange.ToString());

            // The disabled button and the activity indicator stay this way until the background
            // finally block restores them. The handler itself returns right after Task.Run.
            myButton.btnPrintRealtime_enable = false;
            ShowPopUp(Enumeration.LOG_LEVEL.Error, ResourceLocalizer.LocalizeString("system.please_wait_saving"), false, false);
            myDisplay.setActivityIndicator(true);
            Task<bool> taskResult = null;

            // The work runs off the calling thread. ShowPopUp is called from the worker, while the
            // button changes are sent back through LaunchOnMainThread.
            Task.Run(() =>
            {
                // bResult is a failure flag: true selects the generic error popup and false the
                // file-saved popup. Wait() on a faulted task throws AggregateException, so most
                // failures land in the catch block rather than the IsFaulted branch.
                bool bResult = false;
                try
                {
                    // A task that faults, before or while it is waited on, counts as a failure
                    // here.
                    taskResult = ComputeMultiScpToPDFAsync(TIMEOUT_MAX_MS);
                    taskResult?.Wait();
                    if (taskResult != null && taskResult.IsFaulted)
                    {
                        bResult = true;
                        throw taskResult.Exception;
                    }
                }
                catch (Exception ex)
                {
                    bResult = true;
                    myLogger.Error(ex);
                }
                finally
                {
                    // The finally block runs on success and failure alike. The UI is always
                    // unlocked and btnRev enabled, whatever the outcome.
                    if (!bResult)
                    {
                        ShowPopUp(Enumeration.LOG_LEVEL.Ok, ResourceLocalizer.LocalizeString("system.file_saved"), true, false);
                    }
                    else
                    {
                        ShowPopUp(Enumeration.LOG_LEVEL.Critical, ResourceLocalizer.LocalizeString("system.generic_error"), true, false);
                    }
                    LaunchOnMainThread(() =>
                    {
                        myButton.ButtonsAll_enable = true;
                        myButton.btnRev_enable = true;
                        myButton.btnPrintRealtime_caption = true;
                        myDisplay.setActivityIndicator(false);
                    });
                }
            });

            myLogger.Debug("END");
        }

        /// <summary>
        /// Abilita o disabilita i pulsanti dell'archivio
        /// </summary>
        /// <param name = "sender" ></ param >
        /// < param name="e"></param>
        public void ENABLEButtonArchiveEvent(object enable, EventArgs e)
        {
            // The first parameter carries the new state rather than the sender. It is unboxed to
            // bool, so a non-bool value throws InvalidCastException and null throws
            // NullReferenceException.
            myLogger.Debug("BEGIN");

            myButton.ButtonsArchive_enable = (bool)enable;

            myLogger.Debug("END");
        }

        /// <summary>
        /// Qui siamo sicuramente in archivio
        /// </summary>
        /// <param name = "sender" ></ param >
        /// < param name="e"></param>
        public void PRINTArchiveEvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");

            bool isError = false;

            // Ignored outside the archive screen, because the steps below read the archive
            // selection.
            if (SettingsCore.Screen != Enumeration.SCREEN.Archivio)
            {
                return;
            }

            // Acquisition is stopped before any exam is printed.
            StopAll(false, false);

            // The loop walks the list returned by Utilities.Clone, not the live SelectedItems. A
            // null selection ends the handler without printing.
            IList<Exam> selectedItems = myArchive.SelectedItems;
            IList<Exam>? copyOfSelectedItems = null;
            if (selectedItems != null)
            {
                copyOfSelectedItems = Utilities.Clone(selectedItems);
            }

            if (copyOfSelectedItems == null)
            {
                return;
            }

            // Null entries are skipped. Other exams go to PRINTExam, which repeats the printer
            // check for each exam.
            foreach (Exam itemExam in copyOfSelectedItems)
            {
                if (itemExam != null)
                {
                    if (isError)
                    {
                        ShowPopUp(Enumeration.LOG_LEVEL.Critical, ResourceLocalizer.LocalizeString("system.load_failed"));
                    }
                    else
                    {
                        PRINTExam(itemExam);
                    }
                }
            }

            myLogger.Debug("END");
        }

        /// <summary>
        /// Controlla se c'è una stampante.
        /// </summary>
        public bool CheckPrinter()
        {
            myLogger.Debug("BEGIN");

            bool position = true;

            int mi_Printers_Count = 1;

            if (mi_Printers_Count <= 0)
            {
                ShowPopUp(Enumeration.LOG_LEVEL.Warning, ResourceLocalizer.LocalizeString("system.printer_notfound"));
            }

            myLogger.Debug("END");

            return position;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="exam"></param>
        public void PRINTExam(Exam exam)
        {
            // The printer check runs before BEGIN is logged, so a failed check returns without any
            // log entry.
            if (!CheckPrinter())
            {
                return;
            }

            myLogger.Debug("BEGIN");

            // Acquisition time, patient id and full name are written, pipe-separated, to the
            // separate privacy logger before the print job is created.
            myLoggerPrivacy.Info(exam.TimeOfAcquisition.ToString() + "|" + exam.PatientId + "|" + exam.FullName);

            // The second argument is false here; PRINTEvent passes true only on the main screen.
            PrintHelper.New(exam, false, this);

            myLogger.Debug("END");
        }

        /// <summary>
        /// Solo dalla registrazione o dall'archivio, selezionando un solo esame
        /// </summary>
        public void PRINTEvent(object sender, EventArgs e)
        {
            if (!CheckPrinter())
            {
                return;
            }

            myLogger.Debug("BEGIN");

            // Prints the exam currently loaded in myDatabaseExam, not the archive selection, even
            // when called from the archive.
            myLoggerPrivacy.Info(myDatabaseExam.TimeOfAcquisition.ToString() + "|" + myDatabaseExam.PatientId + "|" + myDatabaseExam.FullName);

            // Only the main screen passes true as the second argument. Every other screen, the
            // archive included, passes false.
            if (SettingsCore.Screen == Enumeration.SCREEN.Main)
            {
                PrintHelper.New(myDatabaseExam, true, this);
            }
            else
            {
                PrintHelper.New(myDatabaseExam, false, this);
            }

            myLogger.Debug("END");
        }


        /// <summary>
        /// 
        /// </summary>
        private void RemoveShowedPopUp()
        {
            // Removes at most one popup per call. The first token in _tokenPopUpRemove is taken
            // out and its message removed from myPopUp. An empty collection makes the call do
            // nothing.
            if (_tokenPopUpRemove.Count > 0)
            {
                string tokenPopUpRemove = _tokenPopUpRemove.First();
                _tokenPopUpRemove.Remove(tokenPopUpRemove);
                myPopUp.RemMessage(tokenPopUpRemove);
            }
        }

        /// <summary>
        /// Bisogna tener conto se premo link il paziente è da salvare
        /// </summary>
        public void LINKALLEvent(object sender, EventArgs e)
        {
            // Sends pending exams through progressPlugin in two passes. A plain button press opens
            // a confirmation dialog, and the answer calls this handler again with
            // DialogEventsArgs.
            myLogger.Debug("BEGIN");

            // Transmission needs a TouchPlugSend target and is refused while AutoSend is on. Each
            // case shows its own localized popup and returns.
            if (SettingsCore.TouchPlugSend == string.Empty)
            {
                ShowPopUp(Enumeration.LOG_LEVEL.Ok, ResourceLocalizer.LocalizeString("touchplugmanager.noconfiguration"));
                myLogger.Debug("END");
                return;
            }
            if (SettingsCore.AutoSend)
            {
                ShowPopUp(Enumeration.LOG_LEVEL.Ok, ResourceLocalizer.LocalizeString("pagesettingsview.auto_send"));
                myLogger.Debug("END");
                return;
            }
            // Da bottone "🔗"
            if (e.GetType() != typeof(DialogEventsArgs))
            {
                // The check compares exact runtime types: a subclass of DialogEventsArgs counts as
                // a button press, and a null e throws. The screen becomes Dialog and the buttons
                // are changed for the LinkAll event.
                SettingsCore.Screen = Enumeration.SCREEN.Dialog;
                myButton.ChangeButton(SettingsCore.Screen, Enumeration.EVENTS.LinkAll);
                ShowPopUp(Enumeration.LOG_LEVEL.Warning, ResourceLocalizer.LocalizeString("pagedialogview.are_you_sure"), false, false);
                return;
            }
            else
            {
                // On the answer the screen is set straight to Archivio, not to ScreenPrevious as
                // in LINKEvent. The confirmation popup is removed whatever the answer.
                SettingsCore.Screen = Enumeration.SCREEN.Archivio;
                myButton.ChangeButton(SettingsCore.Screen);
                RemoveShowedPopUp();
                // A No answer stops here, after the screen and popup have already been restored.
                if (e.GetType() == typeof(DialogEventsArgs) && !((DialogEventsArgs)e).AnswerYes)
                {
                    return;
                }

                bool ok = false;
                // A false result from AddExistingExam() is reported as nothing to transmit. A
                // missing plugin is logged and shown as a configuration error.
                if (progressPlugin != null)
                {
                    if (!progressPlugin.AddExistingExam())
                    {
                        ShowPopUp(Enumeration.LOG_LEVEL.Ok, ResourceLocalizer.LocalizeString("touchplugmanager.nothing_to_trasmit"));
                    }
                    else
                    {
                        ok = true;
                    }
                }
                else
                {
                    myLogger.Error($"progressPlugin == null");
                    ShowPopUp(Enumeration.LOG_LEVEL.Critical, ResourceLocalizer.LocalizeString("touchplugmanager.noconfiguration"));
                }
                // The wait popup appears only when the plugin accepted the request.
                if (ok)
                {
                    ShowPopUp(Enumeration.LOG_LEVEL.Ok, ResourceLocalizer.LocalizeString("touchplugmanager.please_wait"));
                }
            }

            myLogger.Debug("END");
        }

        /// <summary>
        /// Bisogna tener conto se premo link il paziente è da salvare
        /// </summary>
        public void LINKEvent(object sender, EventArgs e)
        {
            // Picks the exams to send from SettingsCore.Screen. Exams already marked transmitted
            // first go through the Dialog screen, whose answer calls this handler again with
            // DialogEventsArgs.
            myLogger.Debug("BEGIN");

            if (SettingsCore.TouchPlugSend == string.Empty)
            {
                ShowPopUp(Enumeration.LOG_LEVEL.Ok, ResourceLocalizer.LocalizeString("touchplugmanager.noconfiguration"));
                myLogger.Debug("END");
                return;
            }

            // Se premo il bottone "🔗" prima su " Dialog" e poi mi mette popup "Vuoi davvero trasmettere" e premo sì
            // In tutti gli altri casi tranne "Registrazione","Acquisizione","Scomposizione","Holter" significa 
            // che le informazioni si stanno prendendo dall'archivio e non dall'esame video 
            IList<Exam> Esami = new List<Exam>();
            // Screens not listed leave Esami empty, so nothing is sent and no wait popup is shown.
            switch (SettingsCore.Screen)
            {
                // Dall'archivio
                case Enumeration.SCREEN.Archivio:
                    // No selection returns silently. Confirmation is asked only when exactly one
                    // selected exam is marked transmitted. With several selected, all are sent
                    // without asking.
                    if (myArchive.SelectedItem == null)
                    {
                        return;
                    }
                    if (e.GetType() != typeof(DialogEventsArgs) && myArchive.SelectedItems.Count == 1 && myArchive.SelectedItems[0].Trasmitted == Enumeration.TRASMITTED.Yes)
                    {
                        SettingsCore.Screen = Enumeration.SCREEN.Dialog;
                        myButton.ChangeButton(SettingsCore.Screen, Enumeration.EVENTS.Link);
                        ShowPopUp(Enumeration.LOG_LEVEL.Warning, ResourceLocalizer.LocalizeString("pagedialogview.are_you_sure"), false, false);
                        return;
                    }
                    Esami = Utilities.Clone(myArchive.SelectedItems);
                    break;
                // Dalla registrazione, dalla scomposizione o dall'analisi croce
                case Enumeration.SCREEN.Main:
                case Enumeration.SCREEN.HOLTER_ECGSCOMPOSIZIONE:
                case Enumeration.SCREEN.HOLTER_ECGSTATIC:
                    // An unsaved exam is saved first through SAVEEvent with null arguments, before
                    // its Trasmitted state is read.
                    if (!myDatabaseExam.IsSaved)
                    {
                        // Prima bisogna salvare
                        SAVEEvent(null, null);
                    }
                    // Same exact-type test as in the archive case: only a plain press on a
                    // transmitted exam opens the Dialog screen.
                    if (e.GetType() != typeof(DialogEventsArgs) && myDatabaseExam.Trasmitted == Enumeration.TRASMITTED.Yes)
                    {
                        SettingsCore.Screen = Enumeration.SCREEN.Dialog;
                        myButton.ChangeButton(SettingsCore.Screen, Enumeration.EVENTS.Link);
                        ShowPopUp(Enumeration.LOG_LEVEL.Warning, ResourceLocalizer.LocalizeString("pagedialogview.are_you_sure"), false, false);
                        return;
                    }
                    Esami.Add(myDatabaseExam);
                    break;

                // Risposta, proveniente da una schermata precedente come
                // -> Archivio
                // -> Main
                case Enumeration.SCREEN.Dialog:
                    // La risposta del dialogo è affermativa
                    SettingsCore.Screen = SettingsCore.ScreenPrevious;
                    // The screen restored just above picks the source. Archivio clones the
                    // selection again; any other screen resends myDatabaseExam. The cast of e
                    // throws InvalidCastException if this case is reached by a plain button press.
                    myButton.ChangeButton(SettingsCore.Screen);
                    RemoveShowedPopUp();
                    if (((DialogEventsArgs)e).AnswerYes)
                    {
                        if (SettingsCore.Screen == Enumeration.SCREEN.Archivio)
                        {
                            Esami = Utilities.Clone(myArchive.SelectedItems);
                        }
                        else
                        {
                            Esami.Add(myDatabaseExam);
                        }
                    }
                    break;
            }

            // With QuitAfterSend the whole UI is locked before sending, and this handler never
            // unlocks it.
            if (SettingsCore.QuitAfterSend && Esami.Count > 0)
            {
                myButton.ButtonsAll_enable = false;
                IsEnabledUI = false;
            }

            // once only records that at least one exam reached the plugin, so a single wait popup
            // follows the loop. A missing plugin aborts on the first exam with a critical popup
            // instead.
            bool once = false;
            foreach (Exam esame in Esami)
            {
                if (progressPlugin != null)
                {
                    // The time, id and name of each exam go to the privacy logger before it is
                    // queued.
                    myLoggerPrivacy.Info(esame.TimeOfAcquisition.ToString() + "|" + esame.PatientId + "|" + esame.FullName);
                    progressPlugin.AddExistingExam(esame);
                }
                else
                {
                    myLogger.Error($"progressPlugin == null");
                    ShowPopUp(Enumeration.LOG_LEVEL.Critical, ResourceLocalizer.LocalizeString("touchplugmanager.noconfiguration"));
                    return;
                }
                if (!once)
                {
                    once = true;
                }
            }
            if (once)
            {
                ShowPopUp(Enumeration.LOG_LEVEL.Ok, ResourceLocalizer.LocalizeString("touchplugmanager.please_wait"));
            }

            myLogger.Debug("END");
        }

        public void TICKPOPUP_CLOSEEvent(object? sender, EventArgs e)
        {
            // Clears the flag that makes TICKPOPUPEvent skip its work, so queued messages show
            // again on the next tick.
            myPopUp.Confirm = false;
        }

        /// <summary>
        /// Visualizza i messaggi a schermo
        /// </summary>
        public void TICKPOPUPEvent(object sender, EventArgs e)
        {
            // Runs on each tick. While Confirm is set nothing changes, so the current popup stays
            // on screen.
            if (myPopUp == null)
            {
                return;
            }
            if (myPopUp.Confirm)
            {
                myLogger.Debug("myPopUp.Confirm == true");
                return;
            }
            // When ShowMessage reports a message, the popup control is put in frmPopUp, raised
            // above the other children of myGrid and made visible.
            if (myPopUp.ShowMessage())
            {
                // Scrive su schermo
                myMainForm.frmPopUp.Content = myPopUp;
                myMainForm.myGrid.RaiseChild(myPopUp);
                myMainForm.frmPopUp.IsVisible = true;
            }
            else
            {
                // With no message and an empty frame, the repeating task is stopped. Otherwise the
                // frame stays visible unless the current message is AutoHide.
                if (myMainForm.frmPopUp.Content == null)
                {
                    // Ho raggiunto la fine dei messaggi
                    TaskRepeat.Stop = true;
                    return;
                }
                if (myPopUp.Message.AutoHide)
                {
                    // Nasconde a schermo
                    myMainForm.frmPopUp.IsVisible = false;
                }
            }
        }

        public void SETTINGSSaveToDefaultEvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");

            // All validation runs before the buttons are disabled, so an invalid field returns
            // with the UI still usable. The PIN must not be blank and must equal its repeat field
            // exactly.
            if (PageSettingsView.slideSecurity.isChecked)
            {
                if (PageSettingsView.txtPin.Text.Trim() == string.Empty)
                {
                    ShowPopUp(Enumeration.LOG_LEVEL.Warning, ResourceLocalizer.LocalizeString("mainformview.setting_pin_empty"));
                    return;
                }
                if (PageSettingsView.txtPin.Text != PageSettingsView.txtPinRepeat.Text)
                {
                    ShowPopUp(Enumeration.LOG_LEVEL.Warning, ResourceLocalizer.LocalizeString("mainformview.setting_pin_notthesame"));
                    return;
                }
                ShowPopUp(Enumeration.LOG_LEVEL.Ok, ResourceLocalizer.LocalizeString("mainformview.setting_pin_save"));
            }

            if (!PageSettingsView.slideDpiAuto.isChecked)
            {
                // Manual DPI must be non-empty and not "0". A comma is turned into a dot and the
                // text parsed with invariant culture, so "72,5" gives 72.5. Unparsable text leaves
                // Dpi at 0 through TryParse and fails the 50 to 480 range check, as does "0.0".
                if (PageSettingsView.txtDpi.Text.Trim() == string.Empty || PageSettingsView.txtDpi.Text.Trim() == "0")
                {
                    ShowPopUp(Enumeration.LOG_LEVEL.Warning, ResourceLocalizer.LocalizeString("mainformview.setting_dpi_empty"));
                    return;
                }
                float Dpi = 160;
                float.TryParse(PageSettingsView.txtDpi.Text.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out Dpi);
                if (Dpi < 50 || Dpi > 480)
                {
                    ShowPopUp(Enumeration.LOG_LEVEL.Warning, ResourceLocalizer.LocalizeString("mainformview.setting_dpi_maxmin"));
                    return;
                }
            }

            // Buttons and the activity indicator stay disabled until the end of the method.
            // myDisplay may be null here, hence the null-conditional calls.
            myButton.IsEnabled = false;
            myDisplay?.setActivityIndicator(true);

            bool isChanged = false, isChangedDisplay = false, isHDPlusSet = false;
            // HD+ changes also force a disconnect below. Sample resolution and DPI changes only
            // mark the settings as changed, and DPI changes also rebuild the display at the end.
            if (SettingsCore.IsChangedHdPlus())
            {
                isChanged = true;
                isHDPlusSet = true;
            }
            if (SettingsCore.IsChangedSampleResolution())
            {
                isChanged = true;
            }
            if (SettingsCore.IsChangedDpiAuto() || SettingsCore.IsChangedDpiMan())
            {
                isChangedDisplay = true;
                isChanged = true;
            }
            // Any change stops acquisition, disconnects a connected HD+ device if its settings
            // changed, resets the HD+ options and refreshes the license. All of this happens
            // before the new settings are saved.
            if (isChanged)
            {
                StopAll(false, false);
                if (isHDPlusSet && HdPlus != null && HdPlus.IsConnect())
                {
                    HdPlus.Disconnect();
                    myLogger.Debug("Disconnected HDPlus");
                }
                SettingsCore.ResetHDplusOptions();

                mySetting.RefreshLicense();
            }

            // The progress plugin is stopped on every save, changed or not, and is reconfigured
            // later by RefreshPluginSettings.
            StopProgressPlugin();

            string MessageSave = ResourceLocalizer.LocalizeString("mainformview.setting_saved");
            // A failed save is shown as critical and logged, but every later step still runs.
            if (!SettingsCore.SaveToDefault())
            {
                MessageSave = ResourceLocalizer.LocalizeString("mainformview.setting_nosaved");
                ShowPopUp(Enumeration.LOG_LEVEL.Critical, MessageSave);
                myLogger.Error(MessageSave);
            }
            else
            {
                ShowPopUp(Enumeration.LOG_LEVEL.Info, MessageSave);
            }

            CheckToolBar();

            // The remaining steps push the settings into the current exam, plugins, registry and
            // patient panel. The QA override is cleared and the three extra leads are set from E1
            // to E3 in that order.
            myDatabaseExam.IsQAOverride = false;

            myDatabaseExam.SetLeadsExtra(new Cyrinor.ECG.SCPDefs.LEAD[3] { SettingsCore.LeadExtraE1, SettingsCore.LeadExtraE2, SettingsCore.LeadExtraE3 });

            RefreshPluginSettings();

            myPatientRegistry.Refresh();

            MyPatient.Sound(SettingsCore.QrsSound);
            MyPatient.Alarms(SettingsCore.Alarms);

            // Per ricreare un oggetto display altrimenti non prende le modifiche 
            if (isChangedDisplay)
            {
                // CreateDisplay(false) keeps existing display and progress bar objects and
                // reapplies every setting to them, DPI included. It creates them only if they are
                // missing.
                CreateDisplay(false);
            }

            // Re-enabled unconditionally, even after a failed save.
            myButton.IsEnabled = true;
            myDisplay?.setActivityIndicator(false);

            myLogger.Debug("END");
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name = "SettingsCore.Rate" ></ param >
        public void RATEEvent(object sender, EventArgs e)
        {
            // Applies SettingsCore.Rate to the live display or, when there is none, to the static
            // DisplayECGsingle.Rate. Dimensions and times are recalculated before the scroll
            // position is restored.
            myLogger.Debug("BEGIN");

            if (myDisplay != null)
            {
                myDisplay.setRate(SettingsCore.Rate);
            }
            else
            {
                Cyrinor.uicontrols.DisplayECGsingle.Rate = SettingsCore.Rate;
            }

            CalculateDimensionAndTime();

            // Only Main and HOLTER_REVIEW_REALTIME rescroll, using PointMouse and the horizontal
            // scroll of the progress bar truncated to int. The single | evaluates both comparisons
            // but gives the same result as ||.
            if (SettingsCore.Screen == Enumeration.SCREEN.Main | SettingsCore.Screen == Enumeration.SCREEN.HOLTER_REVIEW_REALTIME)
            {
                ScrollPosition(PointMouse, (int)myProgressBar.myScroll.ScrollX);
            }

            myLogger.Debug("END");
        }

        public void MUSCOLAREvent(object sender, EventArgs e)
        {
            myLogger.Debug("BEGIN");

            // A non-null sender carries the new filter as a boxed int; a null sender reapplies the
            // current SettingsCore.FilterMuscolar. Either way the value is cast back to LPFreq and
            // stored before it reaches the display.
            int muscular = 0;
            if (sender != null)
            {
                muscular = (int)sender;
            }
            else
            {
                muscular = (int)(SettingsCore.FilterMuscolar);
            }
            SettingsCore.FilterMuscolar = (Enumeration.LPFreq)(muscular);

            if (myDisplay != null)
            {
                myDisplay.setFilterMuscolar(SettingsCore.FilterMuscolar);
            }
            else
            {
                Cyrinor.uicontrols.DisplayECGsingle.FilterMuscolar = SettingsCore.FilterMuscolar;
            }

            // SetupFilter runs after the new setting is stored. Main and realtime review then
            // rescroll as in RATEEvent.
            SetupFilter();

            if (SettingsCore.Screen == Enumeration.SCREEN.Main | SettingsCore.Screen == Enumeration.SCREEN.HOLTER_REVIEW_REALTIME)
            {
                ScrollPosition(PointMouse, (int)myProgressBar.myScroll.ScrollX);
            }

            myLogger.Debug("END");
        }

        /// <summary>
        /// Uso questi metodi solo per la classe Monitor, perché non devo usarli ovunque
        /// </summary>
        /// <param name = "recreateAll" ></ param >
        private void CreateDisplay(bool recreateAll) { CreateDisplay(Enumeration.DISPLAY_TYPE.Static, recreateAll); }
        /// <summary>
        /// Both short overloads build a Static display. This parameterless one always recreates the
        /// display and the progress bar.
        /// </summary>
        private void CreateDisplay() { CreateDisplay(Enumeration.DISPLAY_TYPE.Static, true); }
        /// <summary>
        /// Crea l'oggetto display in tempo reale
        /// </summary>
        /// <param name = "type" ></ param >
        /// < param name="recreateAll"></param>
        private void CreateDisplay(Enumeration.DISPLAY_TYPE displayType, bool recreateAll)
        {
            // Builds or updates the ECG display and progress bar from SettingsCore and
            // LeadFacility. The static wallpaper colors are set first and the grid color is forced
            // to Color. With recreateAll false, existing objects are reused and only their
            // settings reapplied.
            myLogger.Debug("BEGIN");

            // Imposto gli obiettivi
            Enumeration.ViewFacility.Create(Enumeration.LeadFacility.Instance.NumOfLeads);

            // Imposta i colori per lo sfondo e le griglie
            uicontrols.WallPaper.WallpaperColorBackground = SettingsCore.WallpaperColorBackground;
            uicontrols.WallPaper.WallpaperColorGrid = SettingsCore.WallpaperColorGrid;
            uicontrols.WallPaper.WallpaperColorGridHi = SettingsCore.WallpaperColorGridHi;
            uicontrols.WallPaper.WallpaperBWBackground = SettingsCore.WallpaperBWBackground;
            uicontrols.WallPaper.WallpaperBWGrid = SettingsCore.WallpaperBWGrid;
            uicontrols.WallPaper.WallpaperBWGridHi = SettingsCore.WallpaperBWGridHi;
            uicontrols.WallPaper.PrintColorGrid = SettingsCore.PrintColorGrid;
            uicontrols.WallPaper.PrintColorGridHi = SettingsCore.PrintColorGridHi;
            uicontrols.WallPaper.GridColor = Enumeration.GRID_COLOR.Color;

            // A new viwDisplayECGsingle replaces the current one only when none exists or
            // recreateAll is set. The setters below run in both cases.
            if (myDisplay == null || recreateAll)
            {
                myDisplay = new Cyrinor.uicontrols.viwDisplayECGsingle();
            }
            myDisplay.setNumOfLeads(Enumeration.LeadFacility.Instance.NumOfLeads);
            myDisplay.setRhythmLeads(Enumeration.LeadFacility.Instance.RhythmLeads);
            myDisplay.setDisplayType(displayType);
            myDisplay.setPreviewMode(SettingsCore.PreviewMode);
            myDisplay.setDemoMode(IsDEMO);
            myDisplay.setDpi(SettingsCore.Dpi);
            myDisplay.setAntialias(SettingsCore.Antialias);
            myDisplay.setOrder(SettingsCore.Order, SettingsCore.Pediatric, Enumeration.LeadFacility.Instance.RhythmLeads, Enumeration.LeadFacility.Instance.ProgressLead);

            myDisplay.setGrid(SettingsCore.GridStyle);
            myDisplay.setRate(SettingsCore.Rate);
            myDisplay.setGain(SettingsCore.Gain);
            myDisplay.setFilterMuscolar(SettingsCore.FilterMuscolar);
            myDisplay.setShowArrow(SettingsCore.DisplayecgShowArrow);
            myDisplay.setSeparatorWidth(SettingsCore.DisplayecgSeparatorWidth);
            myDisplay.setSeparatorColor(SettingsCore.DisplayecgSeparatorColor);
            myDisplay.setSelectColor(SettingsCore.DisplayecgSelectColor);

            // On Main the layout is applied to the display itself. On other screens the buttons
            // are changed for the screen and the button layout is updated instead.
            if (SettingsCore.Screen == Enumeration.SCREEN.Main)
            {
                myDisplay.setLayout((Enumeration.VIEW)SettingsCore.View);
            }
            else
            {
                MyButton.ChangeButton(SettingsCore.Screen);
                myButton.ChangeLayout((Enumeration.VIEW)SettingsCore.View, false);
            }

            // A new progress bar is initialized and resets _lastBookMarkSet to now. A reused one
            // keeps its bookmark time.
            if (myProgressBar == null || recreateAll)
            {
                myProgressBar = new Cyrinor.controls.viwProgressBar();
                myProgressBar.Initialize();
                _lastBookMarkSet = DateTime.Now;
            }

            // Return the number of pixels x10 seconds
            myProgressBar.PxFor10Seconds = SettingsCore.SampleIn10Seconds / SettingsCore.DimAndTimeProgressBar.campioniX1pixel;
            // PxFor10Seconds above divides the samples in 10 s by the samples per pixel: 5000
            // samples at 5 per pixel give 1000 px. Scrolling is rate times pixels per mm,
            // truncated to int: 25 times 3.78 is 94.5, which gives 94.
            myProgressBar.Scrolling = (int)(SettingsCore.DimAndTimeProgressBar.rate * SettingsCore.DimAndTimeProgressBar.pixelX1mm);
            myProgressBar.SampleTime = SettingsCore.Sampletime;
            myProgressBar.Decimation = SettingsCore.DimAndTimeProgressBar.decimation;
            myProgressBar.Order = SettingsCore.Order;
            myProgressBar.Lead = Enumeration.LeadFacility.Instance.ProgressLead;
            myProgressBar.ColorBackgroundArgb = SettingsCore.ProgressbarBackgroundColor;
            myProgressBar.ColorPlotArgb = SettingsCore.ProgressbarPlotColor;
            myProgressBar.setDpi(SettingsCore.Dpi);

            myLogger.Debug("END");
        }

        /// <summary>
        /// Visualizzazione del display principale
        /// </summary>
        /// <param name = "sender" ></ param >
        /// < param name="e"></param>
        public void DISPLAYEvent(object sender, EventArgs e)
        {
            // Opens the main ECG display. It stops any HD+ search, reports the connection kind to
            // the patient panel, rebuilds the display and starts the scrolling sequence.
            myLogger.Debug("BEGIN");

            // Stopping the search can block for up to about 20 s. It runs before the archive
            // check, so it also happens when the handler then returns.
            StopSearchHDplus();

            if (SettingsCore.Screen == Enumeration.SCREEN.Archivio)
            {
                return;
            }

            bool isUSB = false;
            // USB is read only from second-version HD and dongle devices. Other device types, or a
            // null Device, leave isUSB false.
            if (hdPlus.TypeDevice == TypeDevice.HDPlusHDVersion2 && hdPlus.Device != null)
            {
                isUSB = ((IDeviceHDV2)hdPlus.Device).IsUSB;
            }
            else
            if (hdPlus.TypeDevice == TypeDevice.HDPlusDongleVersion2 && hdPlus.Device != null)
            {
                isUSB = ((IDeviceDongleV2)hdPlus.Device).IsUSB;
            }

            // The first argument is true outside demo mode. The third is null when there is no
            // device.
            MyPatient?.BlueTooth(!hdPlus.IsDemo(), isUSB,
                                hdPlus.Device?.IsEncryptedDevice);

            // The parameterless overload always creates a new display and progress bar, and
            // resizing is then enabled on the new display.
            CreateDisplay();
            myDisplay.DisableResize = false;


            // Avvio della sequenza di scorrimento ECG solo la prima volta. 
            Start(false);

            // Se inizialmente sono nella schermata iniziale, Display mancherebbe del campo ECG
            if (SettingsCore.Screen == Enumeration.SCREEN.Start)
            {
                // Only on the Start screen are the new display and progress bar placed in
                // frmCenter and frmBottom and the screen moved to Monitor.
                myMainForm.frmCenter.Content = myDisplay;
                myMainForm.frmBottom.Content = myProgressBar;
                myButton.btnArrhythmia_caption = SettingsCore.ArrhytmiaMode;
                myButton.ButtonsControl_enable = true;
                myPatient.Exam = myDatabaseExam;
                SettingsCore.Screen = Enumeration.SCREEN.Monitor;
            }

            // The GestioneHolterNet and Wam command-line applications also get a new working list.
            // A missing plugin is logged and shown as a configuration error.
            if (SettingsCore.CommandLine.Application == Enumeration.APPLICATION.GestioneHolterNet ||
                    SettingsCore.CommandLine.Application == Enumeration.APPLICATION.Wam)
            {
                if (progressPlugin != null)
                {
                    progressPlugin.AddNewWorkingList();
                }
                else
                {
                    myLogger.Error($"progressPlugin == null");
                    ShowPopUp(Enumeration.LOG_LEVEL.Critical, ResourceLocalizer.LocalizeString("touchplugmanager.noconfiguration"));
                }
            }

            myLogger.Debug("END");
        }

        /// <summary>
        /// Pulsante : Electrodes On
        /// </summary>
        public void MANEvent(object sender, EventArgs e)
        {
            // Switches to the monitor screen and keeps the running sequence when one is still
            // active.
            myLogger.Debug("BEGIN");

            myButton.IsEnabled = true;

            StopSearchHDplus();

            SettingsCore.Screen = Enumeration.SCREEN.Monitor;

            // Nel caso si premi il pulsante " Electrodes Off" senza ""Electrodes On"" vuol dire che le impostazioni della pagina settings sono cambiate
            if (heart == null || heart.StopReally)
            {
                // With no heart, or one that has fully stopped, the display is rebuilt from
                // current settings and the sequence restarted. Otherwise the running one is kept
                // with playAuto cleared.
                CreateDisplay(Enumeration.DISPLAY_TYPE.Static, true);

                Start(false);
            }
            else
            {
                heart.playAuto = false;
            }

            // The patient panel, display and progress bar are put in their frames on every call.
            // The top row and its frame both get TOP_NORMAL_HEIGHT.
            myMainForm.frmTop.Content = myPatient;
            myMainForm.myGrid.RowDefinitions[0].Height = TOP_NORMAL_HEIGHT;
            myMainForm.frmTop.HeightRequest = TOP_NORMAL_HEIGHT;
            myMainForm.frmCenter.Content = myDisplay;

            myMainForm.frmBottom.Content = myProgressBar;
            myButton.ChangeButton(SettingsCore.Screen);
            myPatient.Exam = myDatabaseExam;

            myButton.ButtonsControl_enable = true;
            // The review button is enabled only if filter.IsAlreadyNotifyRev is set.
            MyButton.btnRev_enable = filter.IsAlreadyNotifyRev;
            MyButton.btnArrhythmia_caption = SettingsCore.ArrhytmiaMode;

            myLogger.Debug("END");
        }

        /// <summary>
        /// Stops the search h dplus.
        /// </summary>
        public Task StopSearchHDplusAsync()
        {
            // Async form of StopSearchHDplus. It runs the same steps on a pool thread and waits
            // with Task.Delay instead of sleeping. Exceptions are logged as warnings rather than
            // faulting the returned task.
            Console.WriteLine($"AsyncFunction started.");
            return Task.Run(async () =>

                  {
                      try
                      {
                          myLogger.Debug("BEGIN");
                          ushort iMilliSecondToWait = 0;
                          bool WaitingPatient = false;
                          if (threadSearchHDplus == null || searchHDplus == null)
                          {
                              myLogger.Debug("END");
                              return;
                          }
                          // Handlers are detached first, so ProgressSearchEvent and MessageEvent
                          // are no longer called from this search while it shuts down.
                          searchHDplus.OnSearchEvent -= new SearchHDplus.SearchHandler(ProgressSearchEvent);
                          searchHDplus.OnMessageEvent -= new SearchHDplus.MessageHandler(MessageEvent);
                          // Stop is requested and StopReally polled every 100 ms. The counter is
                          // never reset, so the 20000 ms budget (200 polls, well inside the 65535
                          // limit of ushort) covers the whole outer loop. Once StopReally is true,
                          // the outer loop re-checks the thread state without delay until it
                          // reports Stopped.
                          while (threadSearchHDplus.ThreadState != ThreadState.Stopped)
                          {
                              searchHDplus.Stop = true;
                              while (!searchHDplus.StopReally)
                              {
                                  iMilliSecondToWait = (ushort)(iMilliSecondToWait + 100);
                                  myLogger.Trace("searchHDplus.StopReally == false");
                                  await Task.Delay(100);
                                  if (iMilliSecondToWait >= 20000)
                                  {
                                      WaitingPatient = true;
                                      myLogger.Warn("iMilliSecondToWait >= Settings.STOP_WAIT_MILLISECONDS:StopReally");
                                      break;
                                  }
                              }
                              if (WaitingPatient)
                              {
                                  break;
                              }
                          }
                          // Interrupt is used only after the 20 s wait has run out
                          // without the search confirming that it stopped.
                          if (threadSearchHDplus != null)
                              if (!searchHDplus.StopReally)
                                  if (WaitingPatient)
                                  {
                                      threadSearchHDplus.Interrupt();
                                  }
                          // Both fields are cleared after stopping, so a later call returns at the
                          // null check.
                          threadSearchHDplus = null;
                          searchHDplus = null;
                          myLogger.Debug("END");
                      }
                      catch (Exception exception)
                      {
                          myLogger.Warn(exception);
                      }
                  });
        }

        /// <summary>
        /// 
        /// </summary>
        public void StopSearchHDplus()
        {
            // Blocking form: the calling thread, including DISPLAYEvent and MANEvent, sleeps in
            // 100 ms steps for up to about 20 s. It has no catch, so exceptions reach the caller.
            myLogger.Debug("BEGIN");
            ushort iMilliSecondToWait = 0;
            bool WaitingPatient = false;
            if (threadSearchHDplus == null || searchHDplus == null)
            {
                myLogger.Debug("END");
                return;
            }
            searchHDplus.OnSearchEvent -= new SearchHDplus.SearchHandler(ProgressSearchEvent);
            searchHDplus.OnMessageEvent -= new SearchHDplus.MessageHandler(MessageEvent);
            // Same shared 20000 ms budget as the async form. The inner loop sets WaitingPatient
            // when the budget runs out, and that ends the outer loop too.
            while (threadSearchHDplus.ThreadState != ThreadState.Stopped)
            {
                searchHDplus.Stop = true;
                while (!searchHDplus.StopReally)
                {
                    iMilliSecondToWait = (ushort)(iMilliSecondToWait + 100);
                    myLogger.Trace("searchHDplus.StopReally == false");
                    Thread.Sleep(100);
                    if (iMilliSecondToWait >= 20000)
                    {
                        WaitingPatient = true;
                        myLogger.Warn("iMilliSecondToWait >= Settings.STOP_WAIT_MILLISECONDS:StopReally");
                        break;
                    }
                }
                if (WaitingPatient)
                {
                    break;
                }
            }
            // Interrupt is used only when the budget ran out without StopReally turning true.
            if (threadSearchHDplus != null)
                if (!searchHDplus.StopReally)
                    if (WaitingPatient)
                    {
                        threadSearchHDplus.Interrupt();
                    }
            // Clearing both fields lets a later call return at the null check.
            threadSearchHDplus = null;
            searchHDplus = null;
            myLogger.Debug("END");
        }
    }
}
