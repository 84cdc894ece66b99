/*
 * WPF startup that forces software rendering, exits at once when
 * SingleApplicationDetector.IsRunning reports true, and stops with a message when a network
 * database folder is missing. Otherwise it sets the working directory, shows a splash and
 * continues normal startup; the detector is closed on every exit path.
 */
using Cyrinor;
using System;
using System.Configuration;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;

namespace Touchecgnet
{
    /// <summary>
    /// Logica di interazione per App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Any path starting with "/" or "\\" counts as network; otherwise the root's drive type
        /// decides, and any exception means local.
        /// </summary>
        private static bool IsNetworkPath(string path)
        {
            try
            {
                //Unix e Unc path
                if (path.StartsWith("/") || path.StartsWith("\\")) return true;

                System.IO.DriveInfo di = new System.IO.DriveInfo(System.IO.Path.GetPathRoot(path));
                return (di.DriveType == System.IO.DriveType.Network); //is it a network drive?
            }
            catch
            {
                //I call it be local if path is not valid how i'm expected
                return false;
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Force software rendering
            RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;

            if (!SingleApplicationDetector.IsRunning())
            {
                // Only network paths are checked, and Directory.Exists means the path must be an
                // existing folder.
                if (IsNetworkPath(SettingsCore.DatabasePath) && !System.IO.Directory.Exists(SettingsCore.DatabasePath))
                {
                    MessageBox.Show("Error database file not found, please check if exists in [" + SettingsCore.DatabasePath + "]" +
                                                    "\rApplication will be close.");
                    SingleApplicationDetector.Close();
                    Environment.Exit(0);
                    return;
                }

                // Relative paths used afterwards resolve against the executable's folder, not the
                // launch folder.
                System.IO.Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

                SplashScreen splash = new SplashScreen(
                        ConfigurationManager.AppSettings["ICONS_PATH"] + "/splash.png");
                // Passing true closes the splash automatically once the application has loaded.
                splash.Show(true);

                base.OnStartup(e);
            }
            else
            {
                SingleApplicationDetector.Close();
                Environment.Exit(0);
                return;
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            SingleApplicationDetector.Close();
        }
    }
}
