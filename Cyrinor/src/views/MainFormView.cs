/*
 * Event handlers of the main activity: saving a reviewed trace range as a PDF, routing confirm and
 * cancel answers by screen, deleting exams and working-list items, emailing, selecting patients,
 * cycling the progress-bar lead and showing the working list. SettingsCore.Screen and
 * SettingsCore.ScreenPrevious are shared state that decides what each handler does, and
 * myDatabaseExam is the exam the handlers act on. Deletions run in two passes: the first call
 * switches to the DIALOG screen and asks for confirmation, and YESEvent or NOEvent later calls the
 * same handler again with DialogEventsArgs carrying the answer. ComputeMultiScpTask cuts
 * BufSampleACHP into fixed-size SCP blocks, builds one PDF from all of them and saves it.
 */
#region using

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Cyrinor.controls;
using Cyrinor.ECG;
using Cyrinor.Localization;
using NLog;
using Cyrinor.database;
using Cyrinor.uicontrols;
using Cyrinor.scp;
using Cyrinor.pdf;

#endregion

#pragma warning disable CS4014//Because this call is not awaited

namespace Cyrinor.views
{
  public partial class MainFormView : FormsApplicationActivity
  {
    /// <summary>
    /// Turns the review range into sample indices and encodes each SampleIn10Seconds-long slice of
    /// BufSampleACHP as an SCP blob. A shorter tail is padded with synthetic samples up to a full
    /// block. All blobs then go into one PDF, saved under a name that carries the sample range. It
    /// returns true or throws, and cancellation is checked only after the block loop and before the
    /// PDF, never inside the loop.
    /// </summary>
    private async Task<bool> ComputeMultiScpTask(System.Threading.CancellationToken token)
    {
      myLogger.Debug("BEGIN");

      Stopwatch sw = new Stopwatch();
      sw.Start();
      List<byte[]> multiScp = new List<byte[]>();
      // Pixel to sample index: (FromPx - DeltaPx - 1) * campioniX1pixel. For example, FromPx=50,
      // DeltaPx=10 and 4 samples per pixel give 39*4=156; the right limit uses ToPx without the
      // -1.
      int leftLimitIndexPx = (int)((myProgressBar.ReviewPixelRange.FromPx - myProgressBar.ReviewPixelRange.DeltaPx - 1) *
        SettingsCore.DimAndTimeProgressBar.campioniX1pixel);
      int rightLimitIndexPx = (int)((myProgressBar.ReviewPixelRange.ToPx - myProgressBar.ReviewPixelRange.DeltaPx) *
        SettingsCore.DimAndTimeProgressBar.campioniX1pixel);

      int sampleIn10Seconds = SettingsCore.SampleIn10Seconds;
      int bufSampleFilteredCount = BufSampleACHP.Count;

      // When FromIdx and ToIdx are both zero there is no explicit index range, so the
      // pixel-derived limits are used; otherwise the explicit indices replace them.
      if (myProgressBar.ReviewPixelRange.FromIdx == 0 && myProgressBar.ReviewPixelRange.ToIdx == 0)
      {
        // Spans shorter than one block plus one millimetre of samples are widened to the left, so
        // that a full block fits. For example, right=8000, left=6000 and a block of 5000 give
        // left=3000.
        if (rightLimitIndexPx - leftLimitIndexPx < sampleIn10Seconds + SettingsCore.DimAndTimeProgressBar.campioniX1mm)
        {
          leftLimitIndexPx = rightLimitIndexPx - sampleIn10Seconds;
        }
      }
      else
      {
        leftLimitIndexPx = myProgressBar.ReviewPixelRange.FromIdx;
        rightLimitIndexPx = myProgressBar.ReviewPixelRange.ToIdx;
      }

      myLogger.Debug($"leftLimitIndexPx={leftLimitIndexPx};rightLimitIndexPx={rightLimitIndexPx}");
      // BufSampleACHP elements carry their own Index, which differs from their list position. A
      // left limit past the last buffered Index becomes the list position of the sample with Index
      // left-1, or the Index of the first buffered sample if there is none.
      if (leftLimitIndexPx > BufSampleACHP.Last().Index)
      {
        myLogger.Debug($"leftLimitIndexPx >= bufSampleFilteredCount [{leftLimitIndexPx}>={bufSampleFilteredCount}]");
        var temp = BufSampleACHP.IndexOf(BufSampleACHP.Find(
          delegate(Campione a) { return a.Index == leftLimitIndexPx - 1; }));

        if (temp == -1)
        {
          myLogger.Debug($"iFound=-1");
          temp = BufSampleACHP.First().Index;
        }

        leftLimitIndexPx = temp;
      }

      // The right limit is clamped to the Index of the last buffered sample.
      if (rightLimitIndexPx > BufSampleACHP.Last().Index)
      {
        myLogger.Debug(
          $"rightLimitIndexPx >= bufSampleFilteredCount [{rightLimitIndexPx}>={bufSampleFilteredCount}]");
        rightLimitIndexPx = BufSampleACHP.Last().Index;
      }

      myLogger.Debug($"leftLimitIndexPx={leftLimitIndexPx};rightLimitIndexPx={rightLimitIndexPx}");
      // The blocks are built on clones of myDatabaseExam, and each loop pass clones the previous
      // clone; the object left over after the loop is reused for the tail block and for the PDF.
      Exam bufDatabaseExam = myDatabaseExam.Clone();

      for (int i = leftLimitIndexPx; i < rightLimitIndexPx; i += sampleIn10Seconds)
      {
        bufDatabaseExam = bufDatabaseExam.Clone();
        // Block start time = acquisition time + left*Sampletime + blocks already made * block
        // length * Sampletime. With Sampletime=2 ms, left=3000 and a block of 5000, the second
        // block starts 6000+10000 ms after acquisition.
        DateTime toa = myDatabaseExam.TimeOfAcquisition.AddMilliseconds(
          leftLimitIndexPx * SettingsCore.Sampletime);
        toa = toa.AddMilliseconds(sampleIn10Seconds * SettingsCore.Sampletime * multiScp.Count());

        bufDatabaseExam.TimeOfAcquisition = toa;

        // A block that would run past the right limit ends the loop, but only after the next
        // block's start time has been stored, so the tail block inherits that time. For example,
        // left=3000, right=14000 and a block of 5000 give blocks at i=3000 and i=8000, and the
        // loop stops at i=13000.
        if (i + sampleIn10Seconds > rightLimitIndexPx)
        {
          break;
        }

        List<Campione> data = null;
        try
        {
          // Each block starts at the sample whose Index is i+1, looked up by its list position.
          var pos = BufSampleACHP.IndexOf(
            BufSampleACHP.Find(
              delegate(Campione a) { return a.Index == (i + 1); }));

          if (pos == -1)
          {
            myLogger.Error("Index not found on=" + i + 1 + ", about BufSampleACHP.Count=" +
                           BufSampleACHP.Count().ToString());
            // When the sample is not found, the block starts at the first buffered sample.
            // GetRange then throws if fewer than a full block of samples remain, and the catch
            // stops the loop.
            pos = 0;
          }

          // GetRange throws when fewer than sampleIn10Seconds elements remain from pos, which
          // lands in the catch below and ends the loop with the blocks made so far.
          data = BufSampleACHP.GetRange(pos, sampleIn10Seconds);
        }
        catch (Exception ex)
        {
          myLogger.Warn("leftLimitIndex=" + leftLimitIndexPx.ToString() + ", rightLimitIndex=" + rightLimitIndexPx.ToString());
          myLogger.Warn("BufSampleFiltered.GetRange(z, sampleIn10Seconds), z=" + i.ToString() + ", BufSampleFiltered.Count=" + bufSampleFilteredCount.ToString());
          myLogger.Error(ex);
          break;
        }


        // SCPHelper.New encodes the samples into bufDatabaseExam.ScpBlob, which is read below. A
        // false result aborts the whole save with an exception.
        bool retVal = SCPHelper.New(
          bufDatabaseExam,
          data,
          false,
          Enumeration.EXAM_TYPE.HOLTER);

        if (!retVal)
        {
          throw new ApplicationException($"scp.SCPHelper.New:Id={bufDatabaseExam.Id}");
        }


        bufDatabaseExam.SampleIndexFrom = data.First().Index;
        bufDatabaseExam.SampleIndexTo = data.Last().Index;
        bufDatabaseExam.Artifact = false;
        multiScp.Add(bufDatabaseExam.ScpBlob);
      }

      // Cancellation is honoured only here and before the PDF step, so a running block loop always
      // finishes first.
      if (token.IsCancellationRequested)
      {
        throw new TaskCanceledException();
      }

      // Samples left over after the full blocks. Continuing the example: 14000-3000-2*5000 = 1000,
      // which passes the test below and becomes 1001.
      int lastSCP = rightLimitIndexPx - leftLimitIndexPx - sampleIn10Seconds * multiScp.Count();
      myLogger.Debug("lastSCP=" + lastSCP.ToString());

      if (lastSCP > 0 && lastSCP < sampleIn10Seconds)
      {
        lastSCP += 1;
        // The tail starts at Index blocks*size + left - 1, which is 12999 in the example. If no
        // sample has that Index, the position is -1, and GetRange throws out of this method.
        int ibeginLedLastSCP = sampleIn10Seconds * multiScp.Count() + leftLimitIndexPx - 1;
        ibeginLedLastSCP = BufSampleACHP.IndexOf(BufSampleACHP.Find(
          delegate(Campione a) { return a.Index == ibeginLedLastSCP; }));
        List<Campione> data = BufSampleACHP.GetRange(ibeginLedLastSCP, lastSCP);
        int iBegin = data.First().Index;
        int iEnd = data.Last().Index;
        // Padding brings the tail up to a full block: 5000-1001 = 3999 synthetic samples in the
        // example.
        Campione[] first = new Campione[sampleIn10Seconds - lastSCP];

        for (int i = 0; i < first.Length; i++)
        {
          // csDiff has four entries fewer than the lead count, and at most its first 8 entries are
          // written, so this expects at least 4 leads.
          int[] csDiff = new int[bufDatabaseExam.LeadsCount - 4];
          short[] csM = new short[bufDatabaseExam.LeadsCount];

          // For samples 0-123 of every 255, lead j is set to 100+10*j (csDiff only for its first
          // entries); for samples 124-254, both arrays stay zero.
          if (i % 255 < 124)
          {
            for (int j = 0; j < bufDatabaseExam.LeadsCount; j++)
            {
              if (j < 8 && j < csDiff.Length)
              {
                csDiff[j] = 100 + (j * 10);
              }

              csM[j] = (short)(100 + (j * 10));
            }
          }

          // The progressive number restarts at 0 for the padding, and the last argument is true
          // for every synthetic sample.
          first[i] = new Campione(
            csDiff,   // iCSdiff,
            csM,      // iChannels,
            new short[bufDatabaseExam.LeadsCount],
            0.0d,     // reInputBaseline,
            0.0d,     // reOutputBaseline,
            0.0d,     // reRR,
            0.0d,     // reRR_median,
            false,    // bArtifact,
            null,     // bitArrayProprieta,
            i,        // iProgressivo,
            0,        // reProgress,
            true);    // bDelete
        }

        // The padding goes after the real samples, so the tail block starts with real data.
        data.AddRange(first);

        bool retVal = SCPHelper.New(
          bufDatabaseExam,
          data,
          false,
          Enumeration.EXAM_TYPE.HOLTER);

        if (!retVal)
        {
          throw new ApplicationException(ResourceLocalizer.LocalizeString("system.scp_creation_failed"));
        }

        // The tail exam records only the real samples, iBegin..iEnd. Moving the right limit to
        // iEnd+1 makes the overall range below end at iEnd.
        bufDatabaseExam.SampleIndexFrom = iBegin;
        bufDatabaseExam.SampleIndexTo = iEnd;
        rightLimitIndexPx = iEnd + 1;
        multiScp.Add(bufDatabaseExam.ScpBlob);
      }

      // The exam handed to the PDF covers the whole processed range. Without a tail block it is
      // left..right-1, which is 3000..13999 in the example.
      bufDatabaseExam.SampleIndexFrom = leftLimitIndexPx;
      bufDatabaseExam.SampleIndexTo = rightLimitIndexPx - 1;

      if (token.IsCancellationRequested)
      {
        throw new TaskCanceledException();
      }

      // PDFHelper.New receives the blobs in block order, tail last.
      bool partial = PDFHelper.New(
        bufDatabaseExam,
        multiScp);

      if (!partial)
      {
        throw new ApplicationException(ResourceLocalizer.LocalizeString("system.generic_error"));
      }

      string currentPattern = SettingsCore.Pattern;
      // The global file-name pattern is widened with the sample-range placeholders just for this
      // save and then put back.
      SettingsCore.Pattern = SettingsCore.Pattern + "_{SAMPLEINDEXFROM}_{SAMPLEINDEXTO}";
      SavePdfFile(bufDatabaseExam);
      SettingsCore.Pattern = currentPattern;

      // The live exam is marked as saved, not the clones.
      myDatabaseExam.IsSaved = true;

      sw.Stop();
      // Integer division truncates the time, so 2750 ms logs as 2 sec.
      myLogger.Info("ComputeMultiScpTask.Elapsed=" + (sw.ElapsedMilliseconds / 1000) + "sec.");

      myLogger.Debug("END");
      return true;
    }

    /// <summary>
    /// Shows a wait popup, disables the buttons and the display and does the save on a thread-pool
    /// task, so the handler returns at once.
    /// </summary>
    public void SAVE_REVISIONEvent(object sender, EventArgs e)
    {
      myLogger.Debug("BEGIN");
      ShowPopUp(Enumeration.LOG_LEVEL.WAIT, ResourceLocalizer.LocalizeString("system.please_wait_saving"), false, false);
      myButton.IsEnabled = false;
      myDisplay.setActivityIndicator(true);
      Task<bool> taskResult = null;

      // The Task.Run result is not awaited; any error is handled inside the lambda.
      Task.Run(async () =>
      {
        bool fault = false;
        try
        {
          // The returned task is awaited, so a fault, a timeout or a false result leads to the
          // error popup instead of the "file saved" popup.
          taskResult = ComputeMultiScpToPDFAsync(TIMEOUT_MAX_MS);

          // Awaiting a faulted or cancelled task throws into the catch below; a false result sets
          // fault directly.
          if (taskResult != null && !await taskResult)
          {
            fault = true;
          }

          if (taskResult != null &&
              taskResult.IsFaulted)
          {
            fault = true;
            throw taskResult.Exception;
          }
        }
        catch (Exception exc)
        {
          fault = true;
          myLogger.Error(exc);
        }
        finally
        {
          // Exactly one result popup is shown, chosen by fault.
          if (!fault)
          {
            ShowPopUp(Enumeration.LOG_LEVEL.INFO, ResourceLocalizer.LocalizeString("system.file_saved"), true, false);
          }
          else
          {
            ShowPopUp(Enumeration.LOG_LEVEL.DANGER, ResourceLocalizer.LocalizeString("system.generic_error"), true, false);
          }

          // The controls are re-enabled through LaunchOnMainThread because this code runs on a
          // worker thread.
          LaunchOnMainThread(() =>
          {
            myDisplay.setActivityIndicator(false);
            myButton.IsEnabled = true;
            myLogger.Debug("END");
          }
          );
        }
      });
    }

    public void DEPARTMENTID_REFRESHEvent(object sender, EventArgs e)
    {
      myLogger.Debug("BEGIN");

      // The boot screen only exists in some states, so the refresh is skipped when it is null.
      if (myBootScreen != null)
      {
        myBootScreen.txtDepartmentID.Text = SettingsCore.DepartmentId;
      }

      myLogger.Debug("END");
    }

    /// <summary>
    /// Moves the progress-bar lead to the next entry in LeadFacility.Order and wraps at the end.
    /// For example, with 12 leads and the current one at position 11, the index becomes 12 and is
    /// reset to 0.
    /// </summary>
    public void CHANGE_RHYTMEvent(object sender, EventArgs e)
    {
      myLogger.Debug("BEGIN");

      SCPDefs.LEAD currentLead = Enumeration.LeadFacility.Instance.ProgressLead;
      int iCurrentLead = 0;

      for (; iCurrentLead < Enumeration.LeadFacility.Instance.Order.Length; iCurrentLead++)
      {
        if (Enumeration.LeadFacility.Instance.Order[iCurrentLead].Id == currentLead)
        {
          break;
        }
      }

      iCurrentLead++;

      if (iCurrentLead == Enumeration.LeadFacility.Instance.Order.Length)
      {
        iCurrentLead = 0;
      }

      // The new lead is written to the settings, the progress bar and LeadFacility, so all three
      // stay in step.
      SettingsCore.ProgressbarLead = Enumeration.LeadFacility.Instance.Order[iCurrentLead].Id;
      myProgressBar.Lead = SettingsCore.ProgressbarLead;
      Enumeration.LeadFacility.Instance.SetProgressLead(SettingsCore.ProgressbarLead);

      myLogger.Debug("END");
    }

    public void RUNCOMMANDEvent(object sender, EventArgs e)
    {
      myLogger.Debug("BEGIN");
      myLogger.Debug("END");
    }

    public void STATCHECK_Event(object sender, EventArgs e)
    {
      // Both objects are checked because the handler can fire before an exam or the button bar
      // exists.
      if (myDatabaseExam != null && myButton != null)
      {
        myButton.btnStat_caption = myDatabaseExam.Stat;
      }
    }

    public void DELETEREPEATCHECK_Event(object sender, EventArgs e)
    {
      if (myDatabaseExam != null && myButton != null)
      {
        // Delete/repeat is enabled only for exams that are not archived.
        myButton.btnDeleteRepeat_enable = !myDatabaseExam.IsArchived;
      }
    }

    /// <summary>
    /// On the working-list screen with a selection, this switches to DIALOG and asks for
    /// confirmation. When YESEvent or NOEvent call back with DialogEventsArgs, it restores the
    /// previous screen and deletes only on a yes answer. In every branch but the first it then
    /// rebuilds the list through WORKINGLISTEvent.
    /// </summary>
    public void WORKINGLIST_DELETEEvent(object sender, EventArgs e)
    {
      myLogger.Debug("BEGIN");

      if (SettingsCore.Screen == Enumeration.SCREEN.WORKING_LIST)
      {
        if (myWorkingList.SelectedItem == null)
        {
          return;
        }

        SettingsCore.Screen = Enumeration.SCREEN.DIALOG;
        myButton.ChangeButton(SettingsCore.Screen, Enumeration.EVENTS.WORKINGLIST_DELETE);
        ShowPopUp(Enumeration.LOG_LEVEL.WARNING, ResourceLocalizer.LocalizeString("pagedialogview.are_you_sure"), false, false);
      }
      else
      {
        if (SettingsCore.Screen == Enumeration.SCREEN.DIALOG && e.GetType() == typeof(DialogEventsArgs))
        {
          SettingsCore.Screen = SettingsCore.ScreenPrevious;

          if (((DialogEventsArgs)e).AnswerYes)
          {
            DatabaseHelper.Delete((WorkingList)myWorkingList.SelectedItem);
          }
        }
        // The args are passed on, so a no answer makes WORKINGLISTEvent keep the current list page
        // instead of building a new one.
        WORKINGLISTEvent(sender, e);
      }

      myLogger.Debug("END");
    }

    public void DELETEREPEATEvent(object sender, EventArgs e)
    {
      myLogger.Debug("BEGIN");
      // The log line depends on the result of the second Delete call.
      if (DatabaseHelper.Delete(myDatabaseExam))
      {
        bool deleted = DatabaseHelper.Delete(myDatabaseExam);
        string exam = "Id=" + myDatabaseExam.Id + ";FullName=" + myDatabaseExam.FullName + ";TimeOfAcquisition=" +
                      myDatabaseExam.TimeOfAcquisition;

        if (!deleted)
        {
          myLogger.Warn("ERROR ON DELETE:" + exam);
        }
        else
        {
          myLoggerPrivacy.Info("DELETE SUCCESSFULLY:" + exam);
          myLogger.Info("DELETE SUCCESSFULLY:" + exam);
        }
      }

      // The exam screen is always left afterwards, whatever the delete returned.
      EXITACQUIREDEvent(sender, null);
      myLogger.Debug("END");
    }

    public void DELETEEvent(object sender, EventArgs e)
    {
      myLogger.Debug("BEGIN");
      // The first pass needs an archive selection and only opens the confirmation dialog; the
      // second pass, on DIALOG, acts on the answer.
      if (SettingsCore.Screen == Enumeration.SCREEN.ARCHIVE)
      {
        if (myArchive.SelectedItem == null)
        {
          return;
        }

        SettingsCore.Screen = Enumeration.SCREEN.DIALOG;
        myButton.ChangeButton(SettingsCore.Screen, Enumeration.EVENTS.ARCHIVEDELETE);
        ShowPopUp(Enumeration.LOG_LEVEL.WARNING, ResourceLocalizer.LocalizeString("pagedialogview.are_you_sure"), false, false);
      }
      else if (SettingsCore.Screen == Enumeration.SCREEN.DIALOG)
      {
        // The screen, the buttons and the popup are restored before any deletion, so the archive
        // view comes back whether or not the answer was yes.
        SettingsCore.Screen = SettingsCore.ScreenPrevious;
        myButton.ChangeButton(SettingsCore.Screen);
        myButton.ButtonsAll_enable = true;

        RemoveShowedPopUp();

        if (e.GetType() == typeof(DialogEventsArgs) && ((DialogEventsArgs)e).AnswerYes)
        {
          // Every selected exam is logged to the privacy log before the attempt. It is removed
          // from the grid only if the database delete succeeded, and the counter is then
          // recomputed from what is left.
          foreach (Exam exam in myArchive.SelectedItems)
          {
            myLoggerPrivacy.Info(exam.TimeOfAcquisition + "|" + exam.PatientId + "|" + exam.FullName);
            if (DatabaseHelper.Delete(exam))
            {
              if (!myArchive.Exams.Remove(exam))
              {
                myLogger.Warn("Cannot delete from datagrid");
              }

              myLogger.Info("DEL SUCCESS Id=" + exam.Id + ";FullName=" + exam.FullName + ";TimeOfAcquisition=" +
                            exam.TimeOfAcquisition);
            }
          }
          myArchive.Counter = myArchive.Exams.Count().ToString();
        }
      }
      myLogger.Debug("END");
    }

    public void EMAILEvent(object sender, EventArgs e)
    {
      myLogger.Debug("BEGIN");
      IList<Exam> List = new List<Exam>();

      // On revision the current exam is sent and on the archive a clone of the selection. Any
      // other screen leaves the list empty but not null, so StartProgressEmail is still called
      // with no exams.
      switch (SettingsCore.Screen)
      {
        case Enumeration.SCREEN.TRACE_REVISION:
          {
            List.Add(myDatabaseExam);
            break;
          }
        case Enumeration.SCREEN.ARCHIVE:
          {
            IList<Exam> selectedItems = myArchive.SelectedItems;
            List = selectedItems == null ? null : Utilities.Clone(selectedItems);
            break;
          }
        default:
          {
            break;
          }
      }

      // Only a missing archive selection gives null and stops here.
      if (List == null)
      {
        myLogger.Debug("END");
        return;
      }

      foreach (Exam exm in List)
      {
        myLoggerPrivacy.Info(exm.TimeOfAcquisition + "|" + exm.PatientId + "|" + exm.FullName);
      }

      StartProgressEmail(this.IsPlayAuto, List);
      myLogger.Debug("END");
    }

    /// <summary>
    /// Removes the working-list entry this exam came from. A stub WorkingList holding only the Id
    /// is enough for Delete. The flag is cleared even when the delete fails, so it is never tried
    /// twice for the same exam.
    /// </summary>
    private void DeleteWorkingListItem()
    {
      if (myDatabaseExam.IsWorkingList)
      {
        if (myDatabaseExam.IdWorkingList >= 0)
        {
          WorkingList wlItem = new WorkingList { Id = (long)myDatabaseExam.IdWorkingList };
          if (!DatabaseHelper.Delete(wlItem))
          {
            myLogger.Error("Error on delete working list item id=" + wlItem.Id);
          }
          else
          {
            myLogger.Debug("Success delete working list item id=" + wlItem.Id);
          }

          myDatabaseExam.IsWorkingList = false;
        }
      }
    }

    /// <summary>
    /// Handles a yes answer. On the boot screen, a department ID that is not blank and is accepted
    /// by SetDepartmentIdList is saved before going to the main screen; otherwise an error popup is
    /// shown. On the dialog screen, ScreenPrevious (the screen that opened the dialog) and the
    /// event in DialogEventsArgs choose the action.
    /// </summary>
    public void YESEvent(object sender, EventArgs e)
    {
      myLogger.Debug("BEGIN");
      myButton.IsEnabled = true;

      if (SettingsCore.Screen == Enumeration.SCREEN.BOOTSCREEN)
      {
        if (myBootScreen.txtDepartmentID.Text == null || myBootScreen.txtDepartmentID.Text.Trim() == string.Empty)
        {
          ShowPopUp(Enumeration.LOG_LEVEL.INFO, ResourceLocalizer.LocalizeString("system.bootscreen_error"),true,false);
        }
        else
        {
          if (SettingsCore.SetDepartmentIdList(myBootScreen.txtDepartmentID.Text))
          {
            SettingsCore.SaveDepartmentId();
            MAINEvent(null, null);
          }
          else
          {
            ShowPopUp(Enumeration.LOG_LEVEL.INFO, ResourceLocalizer.LocalizeString("system.bootscreen_error"), true, false);
          }
        }
      }
      else if (SettingsCore.Screen == Enumeration.SCREEN.DIALOG)
      {
        switch (SettingsCore.ScreenPrevious)
        {
          case Enumeration.SCREEN.TRACE_REVISION:
          case Enumeration.SCREEN.ACQUISITION:
            {
              if (e.GetType() == typeof(DialogEventsArgs))
              {
                if (((DialogEventsArgs)e).Events == Enumeration.EVENTS.LINK)
                {
                  LINKEvent(sender, e);
                }
                else if (((DialogEventsArgs)e).Events == Enumeration.EVENTS.SET)
                {
                  DeleteWorkingListItem();
                  // The SET branch passes false as the first ResetExamComplete argument, where the
                  // matching branch in NOEvent passes true.
                  ResetExamComplete(false, true, true);

                  MAINEvent(sender, e);
                }
                else if (((DialogEventsArgs)e).Events == Enumeration.EVENTS.REVISION)
                {

                  EXITREVISIONEvent(this, new DialogEventsArgs(Enumeration.EVENTS.REVISION, true));
                }
              }
              else
              {
                MAINEvent(sender, e);
              }
              break;
            }
          case Enumeration.SCREEN.SETTINGS:
          case Enumeration.SCREEN.HOME:
            {
              // From settings or home, a yes opens settings only after the PIN check passes.
              if (mySecurity.CheckPin())
              {
                SETEvent(sender, new DialogEventsArgs(Enumeration.EVENTS.SETTINGS, true));
              }
              else
              {
                ShowPopUp(Enumeration.LOG_LEVEL.WARNING, ResourceLocalizer.LocalizeString("pagesettingsview.pin_wrong"), true,false);
              }
              break;
            }
          case Enumeration.SCREEN.ARCHIVE:
            {
              if (e.GetType() == typeof(DialogEventsArgs))
              {
                DialogEventsArgs gg = (DialogEventsArgs)e;
                if (gg.Events == Enumeration.EVENTS.LINK)
                {
                  LINKEvent(sender, e);
                }
                else if (gg.Events == Enumeration.EVENTS.LINKALL)
                {
                  LINKALLEvent(sender, e);
                }
                else if (gg.Events == Enumeration.EVENTS.ARCHIVEDELETE)
                {
                  DELETEEvent(sender, e);
                }
              }
              break;
            }
          // Archive, working-list and exit dialogs are sent back to the handler that opened them;
          // that handler reads AnswerYes from the args.
          case Enumeration.SCREEN.WORKING_LIST:
            {
              WORKINGLIST_DELETEEvent(sender, e);
              break;
            }
          case Enumeration.SCREEN.EXIT:
            {
              QUITEvent(sender, e);
              break;
            }
          default:
            {
              MAINEvent(sender, e);
              break;
            }
        }
      }
      else
      {
        myLogger.Warn("No default case reached:" + SettingsCore.ScreenPrevious);
        MAINEvent(null, e);
      }

      myLogger.Debug("END");
    }

    /// <summary>
    /// Handles a no answer on the dialog screen. Archive, working-list and exit dialogs still go
    /// back to the handler that opened them, with a null sender, and the AnswerYes flag in the args
    /// keeps them from acting. Any other screen leads back to the main view.
    /// </summary>
    public void NOEvent(object sender, EventArgs e)
    {
      myLogger.Debug("BEGIN");

      if (SettingsCore.Screen == Enumeration.SCREEN.DIALOG)
      {
        switch (SettingsCore.ScreenPrevious)
        {

          case Enumeration.SCREEN.TRACE_REVISION:
          case Enumeration.SCREEN.ACQUISITION:
            {
              if (e.GetType() == typeof(DialogEventsArgs))
              {
                if (((DialogEventsArgs)e).Events == Enumeration.EVENTS.LINK)
                {
                  LINKEvent(sender, e);
                }
                else if (((DialogEventsArgs)e).Events == Enumeration.EVENTS.SET)
                {
                  DeleteWorkingListItem();
                  ResetExamComplete(true, true, true);
                  MAINEvent(sender, e);
                }
                else if (((DialogEventsArgs)e).Events == Enumeration.EVENTS.REVISION)
                {
                  // A no on the revision question clears the popup and reopens revision instead of
                  // leaving it.
                  ShowPopUp(Enumeration.LOG_LEVEL.NONE, string.Empty);
                  REVISIONEvent(null, null);
                }
                else
                {
                  myLogger.Warn("case not defined");
                }
              }
              else
              {
                // Here the main view is shown first and the exam is reset afterwards, the reverse
                // of the SET branch.
                MAINEvent(sender, e);
                ResetExamComplete(true, true, true);
              }
              break;
            }
          case Enumeration.SCREEN.SETTINGS:
          case Enumeration.SCREEN.HOME:
            {
              MAINEvent(sender, e);
              break;
            }
          case Enumeration.SCREEN.ARCHIVE:
            {
              if (e.GetType() == typeof(DialogEventsArgs))
              {
                if (((DialogEventsArgs)e).Events == Enumeration.EVENTS.LINK)
                {
                  LINKEvent(null, e);
                }
                else if (((DialogEventsArgs)e).Events == Enumeration.EVENTS.LINKALL)
                {
                  LINKALLEvent(null, e);
                }
                else if (((DialogEventsArgs)e).Events == Enumeration.EVENTS.ARCHIVEDELETE)
                {
                  DELETEEvent(null, e);
                }
              }
              break;
            }
          case Enumeration.SCREEN.WORKING_LIST:
            {
              WORKINGLIST_DELETEEvent(null, e);
              break;
            }
          case Enumeration.SCREEN.EXIT:
            {
              QUITEvent(null, e);
              break;
            }
          default:
            {
              MAINEvent(sender, e);
              break;
            }
        }
      }
      else
      {
        myLogger.Warn("No default case reached:" + SettingsCore.Screen);
        MAINEvent(null, e);
      }

      myLogger.Debug("END");
    }

    public void NEWPATIENTEvent(object sender, EventArgs e)
    {
      // The running acquisition is stopped before a new patient record is started.
      Stop(false, false);
      myPatientRegistry.New();
    }

    public void SELECTPatientEvent(object sender, EventArgs e)
    {
      myLogger.Debug("BEGIN");

      // Only the archive, home and working-list screens can select a patient, and the selection is
      // always read from myArchive.
      if (SettingsCore.Screen != Enumeration.SCREEN.ARCHIVE &&
          SettingsCore.Screen != Enumeration.SCREEN.HOME &&
          SettingsCore.Screen != Enumeration.SCREEN.WORKING_LIST)
      {
        return;
      }

      Exam bufFullExam = (Exam)myArchive.SelectedItem;

      if (bufFullExam == null)
      {
        return;
      }

      bool errorOnLoading = false;
      // Both loads are attempted even if the first fails, so both errors are logged before the
      // single popup.
      if (!DatabaseHelper.Load(bufFullExam))
      {
        myLogger.Error($"database.DatabaseHelper.Load:Id{bufFullExam.Id}");
        errorOnLoading = true;
      }

      if (!SCPHelper.Load(bufFullExam, true, true))
      {
        myLogger.Error($"scp.SCPHelper.Load:Id{bufFullExam.Id}");
        errorOnLoading = true;
      }

      if (errorOnLoading)
      {
        ShowPopUp(Enumeration.LOG_LEVEL.DANGER, ResourceLocalizer.LocalizeString("system.load_failed"), true, false);
        return;
      }

      // CopyIdentity below dereferences myDatabaseExam, so ResetExamComplete is called first when
      // it is null.
      if (myDatabaseExam == null)
      {
        myLogger.Warn("myDatabaseExam == null");
        ResetExamComplete(true, false, false);
      }

      myDatabaseExam.CopyIdentity(bufFullExam);
      MAINEvent(this, new EventArgs());
      myLogger.Debug("END");
    }

    public void SEARCHOKEvent(object sender, EventArgs e)
    {
      myLogger.Debug("BEGIN");
      // The null-conditional returns null when nothing is selected; the clone is passed to IDEvent
      // as the sender.
      Exam temp = ((Exam)myArchive.SelectedItem)?.Clone();
      if (temp == null)
      {
        return;
      }

      IDEvent(temp, e);
      myLogger.Debug("END");
    }

    public void SCROLLPOSITIONEvent(object sender, Xamarin.Forms.Point e)
    {
      // On the home screen a scroll gesture cycles the progress-bar lead. On acquisition or
      // revision, the touch point, truncated to whole pixels, is passed on with the progress bar's
      // horizontal scroll offset.
      if (SettingsCore.Screen == Enumeration.SCREEN.HOME)
      {
        CHANGE_RHYTMEvent(sender, null);
      }
      else if (SettingsCore.Screen == Enumeration.SCREEN.ACQUISITION || SettingsCore.Screen == Enumeration.SCREEN.TRACE_REVISION)
      {
        System.Drawing.PointF mouseposition = new System.Drawing.PointF((float)e.X, (float)e.Y);
        ScrollPosition(new System.Drawing.Point((int)mouseposition.X, (int)mouseposition.Y), (int)ProgressBar.myScroll.ScrollX);
      }
    }

    public void WORKINGLIST_OKEvent(object sender, EventArgs e)
    {
      myLogger.Debug("BEGIN");
      if (myWorkingList == null || myWorkingList.SelectedItem == null)
      {
        return;
      }

      Exam temp = ((Exam)myWorkingList.SelectedItem).Clone();
      if (temp == null)
      {
        return;
      }

      // The working-list entry is treated as a new exam that has not been archived or saved, and
      // it is opened only if its SCP data loads.
      temp.IsArchived = false;
      temp.IsSaved = false;

      if (!SCPHelper.Load(temp, false, false))
      {
        myLogger.Error("scp.SCPHelper.Load:Id" + temp.Id);
        return;
      }

      IDEvent(temp, e);
      myLogger.Debug("END");
    }

    public void WORKINGLIST_REFRESHEvent(object sender, EventArgs e)
    {
      myLogger.Debug("BEGIN");

      // An empty plugin setting shows a notice and skips the refresh; otherwise the plugin is
      // asked to add new working-list entries.
      if (SettingsCore.TouchPlugGet == string.Empty)
      {
        ShowPopUp(Enumeration.LOG_LEVEL.INFO, ResourceLocalizer.LocalizeString("touchplugmanager.noconfiguration"), true, false);
        myLogger.Debug("END");
        return;
      }

      ShowPopUp(Enumeration.LOG_LEVEL.INFO, ResourceLocalizer.LocalizeString("touchplugmanager.please_wait"), true, false);
      if (progressPlugin != null)
      {
        progressPlugin.AddNewWorkingList();
      }
      else
      {
        myLogger.Error("progressPlugin == null");
        ShowPopUp(Enumeration.LOG_LEVEL.DANGER, ResourceLocalizer.LocalizeString("touchplugmanager.noconfiguration"), true, false);
      }
     
      myLogger.Debug("END");
    }
    /// <summary>
    /// Stops everything and loads the working list from the database before building the page. A
    /// DialogEventsArgs with a no answer keeps the existing page object. An empty list triggers a
    /// plugin refresh, but the page is built from the list loaded before that refresh.
    /// </summary>
    public void WORKINGLISTEvent(object sender, EventArgs e)
    {
      myLogger.Debug("BEGIN");
      myLoggerPrivacy.Info("BEGIN");
      myButton.ButtonsAll_enable = false;
      StopAll(false, false);
      bool action = true;

      List<IExam> workingList = DatabaseHelper.SelectAll_WorkingList();
      SettingsCore.Screen = Enumeration.SCREEN.WORKING_LIST;

      if (e != null && e.GetType() == typeof(DialogEventsArgs) && !((DialogEventsArgs)e).AnswerYes)
      {
        action = false;
      }

      if (action)
      {
        if (workingList.Count() == 0)
        {
          WORKINGLIST_REFRESHEvent(this, e);
        }

        myWorkingList = new PageWorkingListView(new cntWorkingList());
        myWorkingList.WorkingList = workingList;
      }

      string str = ResourceLocalizer.LocalizeString("enumeration.screen.working_list");
      myTop.SetMessage(Enumeration.LOG_LEVEL.NORMAL, str);
      myMainForm.frmTop.Content = myTop;
      // The top row is reset to its normal height, which other screens may have changed.
      myMainForm.myGrid.RowDefinitions[0].Height = TOP_NORMAL_HEIGHT;

      myMainForm.frmCenter.Content = myWorkingList;
      myMainForm.frmBottom.Content = myBottom;
      myButton.ButtonsAll_enable = true;
      myButton.ChangeButton(SettingsCore.Screen);
      RemoveShowedPopUp();
      myLogger.Debug("END");
    }
  }
}
#pragma warning restore CS4014
