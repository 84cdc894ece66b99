/*
 * Runs the launcher as its own dotnet process, with a fresh device folder and three bundle extras,
 * as a caller would start it. It then writes "show" to the launcher's standard input once a
 * second, for up to 60 seconds, until the latest printed screen holds both the auto button and the
 * patient name built from the bundle. Then it sends "quit" and expects a clean exit. The finally
 * block kills the process if it is still running, so a failed assertion does not leave it behind.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

namespace Start.Tests
{
    /// <summary>
    /// The start as a user makes it: the launcher, with a caller's bundle, starts the app on the
    /// demo recorder and prints the screen when asked.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void TheLauncherReachesTheHomeScreenWithTheCallersPatient()
        {
            // The launcher's path comes from assembly metadata under the key "Launcher"; Single
            // throws if there is no such entry or more than one.
            string launcher = typeof(StartTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "Launcher").Value;
            string device = Path.Combine(Path.GetTempPath(), "start-tests-" + Guid.NewGuid());
            // If DOTNET_HOST_PATH is not set, "dotnet" is looked up on the PATH instead.
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            // Each "--bundle" takes one KEY=VALUE pair as its own argument. ArgumentList quotes
            // every argument separately, so no value needs escaping.
            foreach (string arg in new[] { launcher, "--device", device, "--bundle", "HD_ID=P-77", "--bundle", "HD_LASTNAME=Verdi", "--bundle", "HD_FIRSTNAME=Luca" })
            {
                start.ArgumentList.Add(arg);
            }
            var output = new StringBuilder();
            using (Process process = Process.Start(start))
            {
                // Lines arrive on another thread, so every access to the buffer takes the same
                // lock as the read below.
                process.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
                process.BeginOutputReadLine();
                try
                {
                    string screen = string.Empty;
                    for (DateTime end = DateTime.Now.AddSeconds(60); DateTime.Now < end && !process.HasExited; Thread.Sleep(1000))
                    {
                        process.StandardInput.WriteLine("show");
                        lock (output)
                        {
                            // The text after the last marker is the latest screen print. Before
                            // any marker it is the whole output. A print that is still arriving
                            // simply fails the check and is read again on the next pass.
                            screen = output.ToString().Split("---- screen ----").Last();
                        }
                        // Without this break, the loop stops only after 60 seconds or when the
                        // process exits. The assertions below then report the last screen seen.
                        if (screen.Contains("btnAuto:") && screen.Contains("lblPatient: Verdi Luca"))
                        {
                            break;
                        }
                    }
                    Assert.Contains("btnAuto:", screen);
                    Assert.Contains("lblPatient: Verdi Luca", screen);

                    process.StandardInput.WriteLine("quit");
                    // WaitForExit returns false after 30 seconds, which fails the test before the
                    // exit code is read.
                    Assert.True(process.WaitForExit(30000));
                    Assert.Equal(0, process.ExitCode);
                }
                finally
                {
                    if (!process.HasExited)
                    {
                        // Kill(true) ends the whole process tree, including any child the launcher
                        // started.
                        process.Kill(true);
                    }
                }
            }
        }
    }
}
