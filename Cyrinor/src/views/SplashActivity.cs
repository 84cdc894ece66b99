/*
 * Launcher activity that makes startup wait for storage permissions, hands the incoming bundle to
 * MainFormView, and relays the recording MainFormView returns to other apps. OnResume builds a
 * deferred Task once, then either requests permissions or calls Start. OnRequestPermissionsResult
 * calls Start when permission is granted, or sends the user to settings and ends the process.
 * Start runs the task at most once, and the task launches MainFormView for result.
 * OnActivityResult then broadcasts the SCP and PDF payloads in two permission-protected intents,
 * sets this activity's result and finishes.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Util;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Android.Content.PM;
using Android.OS;
using NLog;
using Android.Runtime;
using Activity = Android.App.Activity;

namespace Cyrinor.views
{
    [System.Reflection.Obfuscation(Feature = "all", Exclude = true)]
    [Activity(Label = "touchECG", MainLauncher = true, Icon = "@drawable/touchecgnet", Theme = "@style/MyTheme.Splash",  LaunchMode =LaunchMode.SingleTop,
        ConfigurationChanges =ConfigChanges.Orientation|ConfigChanges.ScreenSize  , 
        ScreenOrientation = ScreenOrientation.FullSensor, TaskAffinity = "com.cyrinor.affinity", FinishOnTaskLaunch = false, HardwareAccelerated = true, NoHistory = false, StateNotNeeded = true, TurnScreenOn = true, Exported =true)]    
    public class SplashActivity : Activity
    {
		/// <summary>
		/// Request code that OnActivityResult matches to recognise the result coming back from
		/// MainFormView.
		/// </summary>
		const ushort TOUCHECG_REQUEST_CODE = 2011;
		/// <summary>
		/// Extra key used both to read the caller's bundle and to pass it on to MainFormView; it
		/// also serves as the Android log tag.
		/// </summary>
		public const string BUNDLE_NAME = "CYRINOR_BUNDLE";
		const string BROADCAST_NAME = "com.cyrinor.touchECG.broadcast";
		// Only apps holding this permission (declared in AndroidManifest.xml) receive the returned recording.
		const string BROADCAST_PERMISSION = "com.cyrinor.touchECG.permission.RECEIVE_BROADCAST";
		const int RequestStorageId = 0;
		/// <summary>
		/// Requested together on M and above; OnRequestPermissionsResult inspects only the first
		/// entry, WriteExternalStorage.
		/// </summary>
		readonly string[] PermissionsStorage = 
		{
          Manifest.Permission.WriteExternalStorage,
		  Manifest.Permission.AccessFineLocation, 
          Manifest.Permission.AccessCoarseLocation,
          Manifest.Permission.ManageExternalStorage
        };	
		
        static NLog.Logger myLogger = LogManager.GetCurrentClassLogger();

		public override void OnCreate(global::Android.OS.Bundle savedInstanceState, global::Android.OS.PersistableBundle persistentState)
		{
			base.OnCreate(savedInstanceState, persistentState);
            myLogger.Debug("SplashActivity.OnCreate");
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            string sMessage = string.Empty;


            // An empty result array means the request was interrupted; nothing starts and no
            // settings screen opens.
            if (grantResults.Length == 0)
            {
                return;
            }

            if (grantResults[0] != Permission.Granted)
            {
                // A false rationale after a denial means the user chose not to be asked again, so
                // the code opens the app settings screen and ends the process; a denial that can
                // still be asked again falls through without starting.
                if (!ShouldShowRequestPermissionRationale(Manifest.Permission.WriteExternalStorage))
                {
                    sMessage = "touchECG require ALLOW 'Storage' permission.";
                    myLogger.Warn(sMessage);

                    OpenAppSettings();
                    System.Environment.Exit(0);
                    FinishAffinity();

                    Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                    return;
                }
            }
            else
            {
                // On Android 11 (R) and above, write permission alone is not enough and all-files
                // access is also required; without it the user is sent to that settings screen and
                // the process ends.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.R)
                {
                    if (!Environment.IsExternalStorageManager)
                    {
                        sMessage = "touchECG require ALLOW 'IsExternalStorageManager' permission.";
                        myLogger.Warn(sMessage);
                        OpenAppSetttingStorage();
                        System.Environment.Exit(0);
                        FinishAffinity();

                        Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
                    }
                }
                sMessage = "Permission ALL granted";
                myLogger.Debug(sMessage);
                Start();

            }
        }

        /// <summary>
        /// Opens the all-files-access screen for this package, which is identified by a package:
        /// URI.
        /// </summary>
        void OpenAppSetttingStorage()
        {
            Intent intent = new Intent();
            intent.SetAction(Android.Provider.Settings.ActionManageAppAllFilesAccessPermission);
            Android.Net.Uri uri = Android.Net.Uri.FromParts("package", this.PackageName, null);
            intent.SetData(uri);
            StartActivity(intent);
        }

        /// <summary>
        /// The screen is started from the application context rather than from the activity, which
        /// is why the NewTask flag is needed.
        /// </summary>
        void OpenAppSettings()
        {
            Intent intent = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings);
            intent.AddFlags(ActivityFlags.NewTask);
            Android.Net.Uri uri = Android.Net.Uri.FromParts("package", this.PackageName, null);
            intent.SetData(uri);
            Application.Context.StartActivity(intent);
        }

        /// <summary>
        /// _startupWork is created cold, and starting a Task twice throws, so the flag keeps
        /// repeated OnResume or permission callbacks from running it again.
        /// </summary>
        void Start()
        {
       // Check if we have started once already 
            if (!_alreadyStart)
            {
                // Starts the work if we haven't started before 
                _startupWork.Start();

            }
            // Set that we have already started once to avoid starting the work 
            // again and again on OnResume 

            _alreadyStart = true;
        }
        bool _alreadyStart;
		Task _startupWork; 

        protected override void OnResume()
        {
            Bundle bundle;

            // Builds the task only on the first resume and captures the launch bundle; a null
            // bundle is logged and still passed on as a null extra.
            if (_startupWork == null)
            {
                bundle = this.Intent.GetBundleExtra(BUNDLE_NAME);

                if (bundle == null)
                {
                    Log.Warn(BUNDLE_NAME, "Splash Bundle is null");
                    myLogger.Warn("Splash Bundle is null");
                }

                _startupWork = new Task(() =>
                {
                    Intent mainActivity = new Intent(Android.App.Application.Context, typeof(MainFormView));
                    mainActivity.PutExtra( BUNDLE_NAME, bundle);
                    mainActivity.SetFlags(0);
                    // The request code ties the eventual result back to OnActivityResult.
                    StartActivityForResult(mainActivity, TOUCHECG_REQUEST_CODE);
                });
            };

            // Runtime permissions exist only from M (API 23); below that they are granted at
            // install, so startup goes ahead directly.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                if (CheckSelfPermission(Manifest.Permission.WriteExternalStorage) != Permission.Granted || (Build.VERSION.SdkInt >= BuildVersionCodes.R && !Environment.IsExternalStorageManager))
                {
                    // Request code 0 matches RequestStorageId; the answer arrives in
                    // OnRequestPermissionsResult, which calls Start on success.
                    RequestPermissions(PermissionsStorage,0);        
                }
                else
                {
                    Start();
                }
            }
            else
            {
                Start();
            }
            base.OnResume();
        }

        /// <summary>
        /// Back is ignored, so the splash cannot be dismissed while it waits for MainFormView.
        /// </summary>
        public override void OnBackPressed() { }

        /// <summary>
        /// Cuts an array into consecutive chunks of packetSize, with the last one shorter: 10 bytes
        /// with size 4 give 4, 4 and 2; an empty array gives an empty list.
        /// </summary>
        private static  List<byte[]> SplitArrayIntoPackets(byte[] array, int packetSize)
        {
            List<byte[]> packetList = new List<byte[]>();
            for (int offset =0; offset < array.Length; offset += packetSize)
            {
                int remainingBytes = array.Length - offset;
                int thisPacketSize = System.Math.Min(packetSize, remainingBytes);
                byte[] thisPacketArray = new byte[thisPacketSize];
                System.Array.Copy(array, offset, thisPacketArray, 0, thisPacketSize);
                packetList.Add(thisPacketArray);
            }
            return packetList;
        }
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            myLogger.Info("Return on Activity Result");
            myLogger.Info("requestCode=" + TOUCHECG_REQUEST_CODE);
            Android.Util.Log.Info(BUNDLE_NAME, "Return on Activity Result");
            Android.Util.Log.Info(BUNDLE_NAME, "requestCode=" + TOUCHECG_REQUEST_CODE);
            // Any other request code, or a result other than OK, ends this activity without
            // broadcasting.
            if (requestCode != TOUCHECG_REQUEST_CODE || resultCode != Android.App.Result.Ok)
            {
                this.Finish();
                return;
            }

            string sReturn = data.GetStringExtra("RETURN");
            byte[] scpBytes = data.GetByteArrayExtra("SCP_BYTES");
            byte[] pdfBytes = data.GetByteArrayExtra("PDF_BYTES");


            Android.Util.Log.Info(BUNDLE_NAME, "RETURN=" + sReturn);
            Android.Util.Log.Info(BUNDLE_NAME, "SCP_BYTES=" + scpBytes.Length);
            Android.Util.Log.Info(BUNDLE_NAME, "PDF_BYTES=" + pdfBytes.Length);

            // BROADCAST_IDX and BROADCAST_TOT mark the SCP intent as part 1 of 2, so receivers can
            // pair it with the PDF intent that follows.
            int iBroadCast_Tot = 2;
            int iBroadCast_Idx = 1;
            Android.Content.Intent returnIndent = new Android.Content.Intent(BROADCAST_NAME);

            returnIndent.PutExtra("RESULT", (int)resultCode);
            returnIndent.PutExtra("RETURN", sReturn);
            returnIndent.PutExtra("BROADCAST_IDX", iBroadCast_Idx);
            returnIndent.PutExtra("BROADCAST_TOT", iBroadCast_Tot);
            returnIndent.PutExtra("FILE_EXT", "SCP");
            returnIndent.PutExtra("PAYLOAD", scpBytes);
            // SetResult is called again for the PDF intent and replaces this one, so the launching
            // app's result carries the PDF payload.
            this.SetResult(resultCode, returnIndent);
            try 
            {
                // Only receivers holding BROADCAST_PERMISSION get the intent; a failure is logged
                // and does not stop the PDF broadcast.
                SendBroadcast(returnIndent, BROADCAST_PERMISSION);
                iBroadCast_Idx++;
            } catch (System.Exception ex)
            {
                iBroadCast_Tot--;
                Android.Util.Log.Error(BUNDLE_NAME, ex.ToString());
                SplashActivity.myLogger.Error(ex);
            }
            Android.Util.Log.Info(BUNDLE_NAME, "BROADCAST CYRINOR_BUNDLE=SCP");
            myLogger.Info("BROADCAST CYRINOR_BUNDLE=SCP");

                returnIndent = new Android.Content.Intent(BROADCAST_NAME);

                returnIndent.PutExtra("RESULT", (int)resultCode);
                returnIndent.PutExtra("RETURN", sReturn);
                returnIndent.PutExtra("BROADCAST_IDX", 2);
                returnIndent.PutExtra("BROADCAST_TOT", 2);
                returnIndent.PutExtra("FILE_EXT", "PDF");
                returnIndent.PutExtra("PAYLOAD", pdfBytes);
                this.SetResult(resultCode, returnIndent);
            try 
            {

                SendBroadcast(returnIndent, BROADCAST_PERMISSION);
            } catch (System.Exception ex)
            {
                Android.Util.Log.Error(BUNDLE_NAME, ex.ToString());
                SplashActivity.myLogger.Error(ex);
            }
            Android.Util.Log.Info(BUNDLE_NAME, "BROADCAST CYRINOR_BUNDLE=PDF");
            myLogger.Info("BROADCAST CYRINOR_BUNDLE=PDF");

            // A third intent carrying only the result code and return string goes to the base
            // handler; the result set earlier is still the PDF intent.
            returnIndent = new Android.Content.Intent(BROADCAST_NAME);

            returnIndent.PutExtra("RESULT", (int)resultCode);
            returnIndent.PutExtra("RETURN", sReturn);

            base.OnActivityResult(requestCode, resultCode, returnIndent);
            Android.Util.Log.Info(BUNDLE_NAME, "OnActivityResult:" + sReturn);
            myLogger.Info("OnActivityResult:" + sReturn);
            // Finishing delivers the result set above to whatever started this activity.
            this.Finish();
        }
    }

}
