/*
 * A setting written through Properties.Settings.Default must come back through SettingsCore after
 * a restart. The test boots a device in a new temp folder and stores a value for each checked key.
 * It then boots the same folder again and loads the settings with SettingsCore.LoadAsync. Host and
 * SettingsCore are static, so the assembly attribute makes every test here run one at a time.
 */
using System;
using System.IO;
using Android.App;
using Android.Content.Res;
using Android.Preferences;
using AndroidHost;
using Cyrinor;
using SAMPLE_RESOLUTION = Cyrinor.HDplus.Manager.Sample.SAMPLE_RESOLUTION;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Tests
{
    /// <summary>
    /// The settings through the preferences file: what the program stores under its keys, the
    /// next start (a new boot of the device, which reads the file again) loads.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void The_next_start_loads_what_the_settings_stored()
        {
            string device = Path.Combine(Path.GetTempPath(), "app-settings-" + Guid.NewGuid().ToString("N"));
            Host.Boot(device, AppContext.BaseDirectory);
            Cyrinor.Properties.Settings.SetPreferences(PreferenceManager.GetDefaultSharedPreferences(Application.Context));
            Cyrinor.Properties.Default stored = Cyrinor.Properties.Settings.Default;
            stored.HDPLUS_SN = "HD0042";
            stored.FILTER_MUSCOLAR = Enumeration.LPFreq.lpfreq40Hz.ToString();
            stored.FULLSCREEN = false;
            stored.KIOSK = false;
            stored.VIRTUAL_KEYBOARD = false;
            stored.PDF_GRID = Enumeration.GRID.EMPTY.ToString();
            stored.SAMPLE_RESOLUTION = SAMPLE_RESOLUTION.HZ1000.ToString();

            // Booting again on the same folder starts a new device, which reads the stored values
            // back from its preferences file.
            Host.Boot(device, AppContext.BaseDirectory);
            SettingsCore.LoadAsync(PreferenceManager.GetDefaultSharedPreferences(Application.Context), new AssetManager()).Wait();

            Assert.Equal("HD0042", SettingsCore.HDplusSN);
            Assert.Equal(Enumeration.LPFreq.lpfreq40Hz, SettingsCore.FilterMuscolar);
            Assert.False(SettingsCore.FullScreen);
            Assert.False(SettingsCore.Kiosk);
            Assert.False(SettingsCore.VirtualKeyboard);
            Assert.Equal(Enumeration.GRID.EMPTY, SettingsCore.PDFGrid);
            // HZ1000 gives one millisecond per sample, and 1000 samples a second for 10 s gives
            // 10000 samples.
            Assert.Equal(1, SettingsCore.Sampletime);
            Assert.Equal(10000, SettingsCore.SampleIn10Seconds);
        }
    }
}
