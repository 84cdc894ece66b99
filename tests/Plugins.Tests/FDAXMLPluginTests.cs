/*
 * Tests the plugin named by PluginFolder.FDA_XML, loaded from the shared plugin folder. One test
 * passes a sent exam's blob through Send and parses the single XML file written to the configured
 * folder. The other drives the plugin's settings view and checks that the folder button stores the
 * typed path.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cyrinor.ECGXmlLibrary;
using Cyrinor.plugin;
using Xamarin.Forms;

namespace Plugins.Tests
{
    /// <summary>
    /// The collection shares one PluginFolder, passed to the constructor by xUnit, among its tests.
    /// </summary>
    [Collection("Plugins")]
    public class FDAXMLPluginTests
    {
        private readonly PluginFolder _plugins;

        public FDAXMLPluginTests(PluginFolder plugins)
        {
            _plugins = plugins;
        }

        [Fact]
        public void ASentExamIsWrittenAsAValidExamXmlFileIntoTheOutputFolder()
        {
            string folder = Path.Combine(PluginFolder.Root, "fdaxml", "out");
            ITouchPlug plugin = _plugins.Plugin(PluginFolder.FDA_XML);
            // The output folder is keyed by the plugin's name plus ".PathFolderOut"; the second
            // test reads the same key back.
            plugin.Settings = new SETTINGS
            {
                Parameters = new Dictionary<string, string> { { PluginFolder.FDA_XML + ".PathFolderOut", folder } },
            };
            IPluginContext context = plugin.Context;
            context.scp = PluginFolder.SentExam().ScpBlob;

            plugin.Send(context);

            // Assert.Single fails on zero or several XML files, so the folder must hold no earlier
            // output when the test starts.
            string file = Assert.Single(Directory.GetFiles(folder, "*.xml"));
            SingleLeadExam exam = SingleLeadExam.FromXml(File.ReadAllText(file));
            Assert.Equal("Rossi", exam.PatientDemographics.LastName);
            Assert.Equal("PAT-0001", exam.PatientDemographics.PatientId);
            Assert.Equal(GenderAttribute.Female, exam.PatientDemographics.Gender);
            Assert.Equal(DataType.Resting, exam.ExamData.DataType);
            Assert.Equal("HD-0042", exam.ExamData.Device.Serial);
            Assert.Equal(500, exam.Ecg.SamplingFrequency.Value);
            Assert.Equal(12, exam.Ecg.LeadData.LeadCount);
            Assert.Equal(new[] { LeadId.I, LeadId.II, LeadId.III, LeadId.aVR, LeadId.aVL, LeadId.aVF, LeadId.V1, LeadId.V2, LeadId.V3, LeadId.V4, LeadId.V5, LeadId.V6 },
                exam.Ecg.LeadData.Lead.Select(l => l.Id.Value));
            Assert.All(exam.Ecg.LeadData.Lead, l => Assert.Equal(5000 * 2, l.WaveFormData.Length));
        }
    
        [Fact]
        public void TheFolderButtonSetsTheOutputFolderTypedInTheBox() => Widgets.Tests.FormsHost.Run(() =>
        {
            ITouchPlug plugin = _plugins.Plugin(PluginFolder.FDA_XML);
            plugin.Settings = new SETTINGS();
            View view = plugin.UserControl;

            // Clicking the button saves the box's text with a directory separator appended and
            // writes the same value back into the box.
            view.FindByName<Entry>("txtPathFolderOut").Text = "/data/ecg";
            ((IButtonController)view.FindByName<Button>("brwPathFolderOut")).SendClicked();

            Assert.Equal("/data/ecg" + Path.DirectorySeparatorChar, plugin.Settings.Parameters[PluginFolder.FDA_XML + ".PathFolderOut"]);
            Assert.Equal("/data/ecg" + Path.DirectorySeparatorChar, view.FindByName<Entry>("txtPathFolderOut").Text);
        });
    }
}
