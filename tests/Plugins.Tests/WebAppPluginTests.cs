/*
 * Drives the web plug-in against the WorklistServer stub. xUnit calls InitializeAsync before each
 * test and DisposeAsync after it, so each test gets its own running server with credentials, the
 * bundled worklist and a fresh uploads folder. The plug-in object is shared through the fixture,
 * so WebPlugin replaces its whole SETTINGS before each use rather than relying on what an earlier
 * test left. Get turns worklist orders into contexts carrying SCP records, Send uploads a
 * context's SCP, and failures surface as PluginException with a code as the inner message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cyrinor.ECG;
using Cyrinor.plugin;
using Cyrinor.Stubs.WebServer;
using Xamarin.Forms;
using TAGS = Cyrinor.ECG.SCPDefs.TAGS;

namespace Plugins.Tests
{
    /// <summary>The web plug-in against the local worklist server (stubs/webserver).</summary>
    [Collection("Plugins")]
    public class WebAppPluginTests : IAsyncLifetime
    {
        private const string USER = "ecg-cart";
        private const string PASSWORD = "s3cret";

        private readonly PluginFolder _plugins;
        /// <summary>
        /// A new folder per test instance, so the Single and Empty checks on uploads see only this
        /// test's files.
        /// </summary>
        private readonly string _uploads = Path.Combine(PluginFolder.Root, "uploads-" + Guid.NewGuid().ToString("N"));
        private WorklistServer _server;
        private string _url;

        public WebAppPluginTests(PluginFolder plugins)
        {
            _plugins = plugins;
        }

        public async Task InitializeAsync()
        {
            string worklist = Path.Combine(AppContext.BaseDirectory, "worklist.json");
            _server = new WorklistServer(USER, PASSWORD, worklist, _uploads);
            // StartAsync returns the URL the plug-in settings point at.
            _url = await _server.StartAsync();
        }

        public async Task DisposeAsync()
        {
            await _server.DisposeAsync();
        }

        /// <summary>The plug-in's settings as the host hands them over (parameters keyed by plug-in name).</summary>
        private ITouchPlug WebPlugin(string password)
        {
            // This object is the same for every test in the collection.
            ITouchPlug plugin = _plugins.Plugin(PluginFolder.WEB_APP);
            // Assigning a whole new SETTINGS discards any parameters an earlier test changed.
            plugin.Settings = new SETTINGS
            {
                Connectivity = SETTINGS.CONNECTIVITY.STANDARD,
                Cart = 3,
                DepartmentIdList = new List<int> { 1 },
                Parameters = new Dictionary<string, string>
                {
                    { PluginFolder.WEB_APP + ".Url", _url },
                    { PluginFolder.WEB_APP + ".Username", USER },
                    { PluginFolder.WEB_APP + ".Password", password },
                },
            };
            return plugin;
        }

        [Fact]
        public void DownloadsTheDepartmentsWorklistAndUploadsAnExamsScp()
        {
            ITouchPlug plugin = WebPlugin(PASSWORD);

            // Credentials and department come from the settings set above.
            List<IPluginContext> orders = plugin.Get();

            // The bundled worklist gives two orders for department 1; their order in the list is
            // asserted below.
            Assert.Equal(2, orders.Count);
            using (SCP2000 first = SCP2000.SCPDecode(orders[0].scp, false))
            {
                Assert.Equal("Rossi", first.SCPGetString(TAGS.LASTNAME));
                Assert.Equal("PAT-0001", first.SCPGetString(TAGS.ID));
                Assert.Equal("ACC-1001", first.SCPGetString(TAGS.ACCESSIONNUMBER));
                Assert.Equal(new DateTime(1972, 3, 15), first.SCPGetDate(TAGS.BIRTHDATE));
                first.SCPGetInteger(TAGS.SEX, out int sex);
                Assert.Equal((int)SCPDefs.SEX.SEX_FEMALE, sex);
                SCP2000.Age age = first.SCPGetAge(TAGS.AGE);
                // The age is checked as a value and unit pair, with years as the unit.
                Assert.Equal((52, SCPDefs.AGE_TYPE.AGE_UNITS_YEARS), (age.value, age.type));
                Assert.Equal(new DateTime(2024, 6, 10, 9, 30, 0), first.SCPGetDate(TAGS.EXAMHDATE));
                // The department number comes from the single entry in DepartmentIdList.
                first.SCPGetInteger(TAGS.ACQDEV_DEP_NUM, out int department);
                Assert.Equal(1, department);
            }
            using (SCP2000 second = SCP2000.SCPDecode(orders[1].scp, false))
            {
                Assert.Equal("Bianchi", second.SCPGetString(TAGS.LASTNAME));
            }

            byte[] scp = PluginFolder.SentExam().ScpBlob;
            // Reuses the plug-in's context and replaces only its SCP with the exam's record.
            IPluginContext context = plugin.Context;
            context.scp = scp;
            plugin.Send(context);

            // Exactly one file must have been uploaded; its name ends in ecg.scp and its bytes
            // match what was sent.
            string upload = Assert.Single(Directory.GetFiles(_uploads));
            Assert.EndsWith("ecg.scp", upload);
            Assert.Equal(scp, File.ReadAllBytes(upload));
        }

        [Fact]
        public async Task AnOrderScheduledInHoursAndMinutesIsDownloadedWithItsTime()
        {
            // A per-test worklist with a unique name, served by a second server alongside the one
            // from InitializeAsync.
            string worklist = Path.Combine(PluginFolder.Root, "worklist-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(worklist, "[ { \"AccessionNumber\": \"ACC-3001\", \"PatientID\": \"PAT-0004\", \"LastName\": \"Neri\", "
                + "\"Birthdate\": \"19800101\", \"ScheduledDate\": \"20240612\", \"ScheduledTime\": \"0930\" } ]");
            // await using stops this second server when the block ends.
            await using (WorklistServer server = new WorklistServer(USER, PASSWORD, worklist, _uploads))
            {
                ITouchPlug plugin = WebPlugin(PASSWORD);
                // Redirects the plug-in from the class's server to this one.
                plugin.Settings.Parameters[PluginFolder.WEB_APP + ".Url"] = await server.StartAsync();

                IPluginContext order = Assert.Single(plugin.Get());

                using (SCP2000 scp = SCP2000.SCPDecode(order.scp, false))
                {
                    Assert.Equal("Neri", scp.SCPGetString(TAGS.LASTNAME));
                    // The four-digit "0930" is read as hours and minutes, giving 9:30 with zero
                    // seconds.
                    Assert.Equal(new DateTime(2024, 6, 12, 9, 30, 0), scp.SCPGetDate(TAGS.EXAMHDATE));
                }
            }
        }

        [Fact]
        public void AWrongPasswordIsReportedAsAuthorizationDeniedAndNoServerAsCannotConnect()
        {
            ITouchPlug plugin = WebPlugin("wrong");

            // Both directions must fail with wrong credentials.
            PluginException get = Assert.Throws<PluginException>(() => plugin.Get());
            IPluginContext context = plugin.Context;
            context.scp = PluginFolder.SentExam().ScpBlob;
            PluginException send = Assert.Throws<PluginException>(() => plugin.Send(context));

            // The host shows "touchplugmanager." + the inner message (Send: up to the first ':').
            Assert.Equal("AUTHORIZATION_DENIED", get.InnerException.Message);
            // Send's inner message carries detail after a colon; only the code before it is
            // compared.
            Assert.Equal("AUTHORIZATION_DENIED", send.InnerException.Message.Split(':')[0]);
            // A refused send must leave no upload behind.
            Assert.Empty(Directory.GetFiles(_uploads));

            plugin = WebPlugin(PASSWORD);
            // Nothing is expected to listen on loopback port 1, so the failure is a connection
            // failure rather than a denial.
            plugin.Settings.Parameters[PluginFolder.WEB_APP + ".Url"] = "http://127.0.0.1:1/";
            Assert.Equal("CANNOT_CONNECT", Assert.Throws<PluginException>(() => plugin.Get()).InnerException.Message);
        }
    
        [Fact]
        public void TheSettingsViewShowsTheSettingsAndWritesEditsBack() => Widgets.Tests.FormsHost.Run(() =>
        {
            ITouchPlug plugin = WebPlugin(PASSWORD);
            SETTINGS settings = plugin.Settings;
            settings.Connectivity = SETTINGS.CONNECTIVITY.DICOM;
            // Writing the changed settings back makes the view show DICOM connectivity.
            plugin.Settings = settings;

            // The settings page puts the view into a ContentView.
            View view = new ContentView { Content = plugin.UserControl }.Content;

            Assert.Equal(_url, view.FindByName<Entry>("txtUrl").Text);
            Assert.Equal(PASSWORD, view.FindByName<Entry>("txtPassword").Text);
            Assert.Equal("DICOM", view.FindByName<Label>("txtConnectivity").Text);
            view.FindByName<Entry>("txtUrl").Text = "http://127.0.0.1:9/";
            view.FindByName<Entry>("txtPassword").Text = "changed";
            // The edits appear in the same Parameters dictionary with no save step, so the view
            // writes straight into the settings object it was given.
            Assert.Equal("http://127.0.0.1:9/", settings.Parameters[PluginFolder.WEB_APP + ".Url"]);
            Assert.Equal("changed", settings.Parameters[PluginFolder.WEB_APP + ".Password"]);
        });
    }
}
