using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidHost;
using Cyrinor.controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Start.Tests
{
    /// <summary>Starts as MainFormView.OnCreate does: orientation subscriptions, Forms, the shell.</summary>
    public class ShellActivity : FormsApplicationActivity
    {
        public Cyrinor.Forms.App App;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            MessagingCenter.Subscribe<cntAcquired>(this, "Landscape", sender => RequestedOrientation = ScreenOrientation.Landscape);
            MessagingCenter.Subscribe<cntAcquired>(this, "Portrait", sender => RequestedOrientation = ScreenOrientation.Portrait);
            MessagingCenter.Subscribe<cntAcquired>(this, "Sensor", sender => RequestedOrientation = ScreenOrientation.Sensor);
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            App = new Cyrinor.Forms.App();
            LoadApplication(App);
        }
    }

    public class StartTests
    {
        static ShellActivity Start()
        {
            Host.Boot(Path.Combine(Path.GetTempPath(), "start-tests-" + Guid.NewGuid()), AppContext.BaseDirectory);
            Host.Launch(typeof(ShellActivity), new Intent());
            ShellActivity activity = null;
            Host.Main.Send(() => activity = (ShellActivity)Host.Top);
            return activity;
        }

        [Fact]
        public void ShellShowsTheControlsAndCntAcquiredAsksForItsOrientation()
        {
            var activity = Start();
            Host.Main.Send(() =>
            {
                var main = activity.App.main;
                main.frmCenter.Content = new cntCenter();
                main.frmRight.Content = new cntButton();
                main.frmBottom.Content = new cntSettings();
                main.frmPopUp.Content = new cntDialog();

                var acquired = new cntAcquired();
                main.frmTop.Content = acquired;
                Assert.Equal(ScreenOrientation.Landscape, activity.RequestedOrientation);
                acquired.SetGridHeight(40);

                main.frmTop.Content = new cntPatient();
                Assert.Equal(ScreenOrientation.Sensor, activity.RequestedOrientation);
            });
        }

        [Fact]
        public void LauncherTapsAndTypesIntoControlsByName()
        {
            var activity = Start();
            Host.Main.Send(() =>
            {
                var main = activity.App.main;
                var patient = new cntPatient();
                var security = new cntSecurity();
                main.frmTop.Content = patient;
                main.frmCenter.Content = security;
                patient.lblMessage.Text = "Ready";
                object tapped = null;
                EventHandler onTap = (sender, e) => tapped = sender;
                cntPatient.IDEvent += onTap;
                try
                {
                    Launcher.Screen.Run(main, "tap imgPatient", TextWriter.Null);
                    Launcher.Screen.Run(main, "type txtPin 1234", TextWriter.Null);
                }
                finally { cntPatient.IDEvent -= onTap; }
                Assert.Same(patient, tapped);
                Assert.Equal("1234", security.txtPin.Text);
                Assert.Throws<InvalidOperationException>(() => Launcher.Screen.Run(main, "tap txtDepartmentID", TextWriter.Null));

                var screen = new StringWriter();
                Launcher.Screen.Print(main, screen);
                Assert.Contains("lblMessage: Ready", screen.ToString());
            });
        }

        [Fact]
        public void PreferencesAreKeptInAFileAcrossStarts()
        {
            var activity = Start();
            Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(activity).Edit()
                .PutString("HDPLUS_SN", "DEMO").PutBoolean("QRS_SOUND", true).PutInt("HDPLUS_POWEROFF", 5).PutFloat("DPI", 160.5f).Apply();

            Host.Boot(Host.Root, AppContext.BaseDirectory);
            var prefs = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);
            Assert.Equal("DEMO", prefs.GetString("HDPLUS_SN", null));
            Assert.True(prefs.GetBoolean("QRS_SOUND", false));
            Assert.Equal(5, prefs.GetInt("HDPLUS_POWEROFF", 0));
            Assert.Equal(160.5f, prefs.GetFloat("DPI", 0));
            Assert.Equal("fallback", prefs.GetString("PIN", "fallback"));
        }
    }
}
