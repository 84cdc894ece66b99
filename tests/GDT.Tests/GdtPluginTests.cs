/*
 * Loads the GDT plug-in the way the host program does and drives it through its public interface.
 * Load packs into a .cab zip only those plug-in assemblies that are not already beside the tests,
 * then a single TouchPlugManager loads it, shared by all tests through a Lazy. Each test gets the
 * same plug-in object and gives it fresh settings that point to its own in and out folders under a
 * per-process temp root. The tests then drop request files and call Get, fill in the context and
 * call Send, or edit the settings view.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Cyrinor.ECG;
using Cyrinor.plugin;
using Xamarin.Forms;

namespace GDT.Tests
{
    /// <summary>
    /// The GDT plug-in (Cyrinor.Plugin.GDT) packed as the program expects (a *.cab zip of the assemblies the host
    /// lacks) in a plug-in folder and loaded through TouchPlugManager, then used as the program
    /// uses it: settings, Get for the requests in its input folder, Send for a sent exam.
    /// </summary>
    public class GdtPluginTests
    {
        /// <summary>
        /// The plug-in's name, which is also the prefix of every settings key it reads.
        /// </summary>
        private const string GDT = "Cyrinor.GDTplugin";
        /// <summary>
        /// The process id keeps separate test runs from sharing or deleting each other's folders.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "GDT.Tests." + Environment.ProcessId);
        /// <summary>
        /// Loading once matters because the manager scans folders when it is built, and every test
        /// uses the same plug-in instance.
        /// </summary>
        private static readonly Lazy<TouchPlugManager> Manager = new Lazy<TouchPlugManager>(Load);

        /// <summary>The manager also scans the user's Documents and local application data folders.</summary>
        [ModuleInitializer]
        internal static void UseOwnHome()
        {
            // The module initializer runs before any test code, so HOME already points to an empty
            // folder when the manager scans Documents and local application data. Clearing
            // XDG_DATA_HOME makes that data folder also derive from HOME on Unix.
            Directory.CreateDirectory(Path.Combine(Root, "home"));
            Environment.SetEnvironmentVariable("HOME", Path.Combine(Root, "home"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
        }

        private static TouchPlugManager Load()
        {
            // The build writes the plug-in's output folder into the test assembly metadata; Single
            // throws if that entry is missing.
            string output = typeof(GdtPluginTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "GDTPluginOutput").Value;
            string folder = Path.Combine(Root, "plugins");
            Directory.CreateDirectory(folder);
            using (ZipArchive zip = ZipFile.Open(Path.Combine(folder, "GDTPlugin.cab"), ZipArchiveMode.Create))
            {
                // Assemblies the host already loaded are left out, so the plug-in runs against the
                // host's copies.
                foreach (string dll in Directory.GetFiles(output, "*.dll").Where(d => !File.Exists(Path.Combine(AppContext.BaseDirectory, Path.GetFileName(d)))))
                    zip.CreateEntryFromFile(dll, Path.GetFileName(dll));
            }
            return new TouchPlugManager(folder);
        }

        /// <summary>The plug-in with the settings the program hands it (SettingsCore.OverridePluginSettings).</summary>
        private static ITouchPlug Plugin(string name, bool pdf = false)
        {
            // Single also fails the test if the manager found the plug-in twice or not at all.
            ITouchPlug plugin = Assert.Single(Manager.Value.Plugins, p => p.Name == GDT);
            plugin.Settings = new SETTINGS
            {
                Parameters = new Dictionary<string, string>
                {
                    { GDT + ".PathFolderIn", Path.Combine(Root, name, "in") },
                    { GDT + ".PathFolderOut", Path.Combine(Root, name, "out") },
                    { GDT + ".PDFEnabled", pdf.ToString() },
                },
                CultureInfo = new CultureInfo("en-GB"),
            };
            // Only the input folder is made here; the tests that list the out folder depend on
            // Send to create it.
            Directory.CreateDirectory(Path.Combine(Root, name, "in"));
            return plugin;
        }

        [Fact]
        public void ARequestDroppedIntoTheInputFolderIsImportedAndTheResultOfASentExamIsWritten()
        {
            ITouchPlug plugin = Plugin("exchange");
            Assert.True(plugin.Interface.HasFlag(INTERFACE.GET) && plugin.Interface.HasFlag(INTERFACE.SEND));
            string request = Path.Combine(Root, "exchange", "in", "request.gdt");
            // The request's fields are the patient id, last name, first name and sex, and the
            // record below must hold the first two.
            File.WriteAllBytes(request, GdtFile.Request(3, (3000, "4711"), (3101, "Müller"), (3102, "Jörg"), (3110, "2")));

            IPluginContext imported = Assert.Single(plugin.Get());

            // Get consumes a request: the file is gone once it has been imported.
            Assert.False(File.Exists(request));
            using (SCP2000 scp = SCP2000.SCPDecode(imported.scp, true))
            {
                Assert.Equal("4711", scp.SCPGetString(SCPDefs.TAGS.ID));
                Assert.Equal("Müller", scp.SCPGetString(SCPDefs.TAGS.LASTNAME));
            }

            // Context gives a fresh exam context that is only filled with the analysed record
            // before Send.
            IPluginContext sent = plugin.Context;
            sent.scp = GdtFile.AnalysedRecord();
            plugin.Send(sent);

            // The result file is named with an upper-case .GDT extension and is the only one
            // written.
            string result = Assert.Single(Directory.GetFiles(Path.Combine(Root, "exchange", "out"), "*.GDT"));
            var lines = GdtFile.Lines(File.ReadAllBytes(result));
            Assert.Equal("6310", lines.Field(8000));
            Assert.Equal("4711", lines.Field(3000));
            // Record type 6310 marks a result, and field 3000 carries the patient id of the sent
            // exam; at least one 6228 line shows the lead table was written.
            Assert.Contains(lines, l => l.field == 6228);
        }

        [Fact]
        public void WithPdfEnabledTheReportIsWrittenBesideTheResultAndNamedInIt()
        {
            ITouchPlug plugin = Plugin("pdf", pdf: true);
            // the printer settings as SettingsCore.OverridePluginSettings hands them on
            SETTINGS settings = plugin.Settings;
            settings.Printer = new PrinterSettings
            {
                Gain = PrinterSettings.GAIN.G_10,
                Grid = PrinterSettings.GRID.FULL,
                LPFilterFreq = PrinterSettings.LPFreq.lpfreq40Hz,
                RhythmLead = new[] { SCPDefs.LEAD.II, SCPDefs.LEAD.V1, SCPDefs.LEAD.V5 },
                Speed = PrinterSettings.RATE_PRINT.R_25,
                View = PrinterSettings.LEADS_VIEW.VIEW_3X4P1,
                LeadsOrder = PrinterSettings.LEADS_ORDER.STANDARD,
                CopiesNumber = 1,
                ShowInterp = true,
            };
            // The edited settings are assigned back through the Settings setter.
            plugin.Settings = settings;
            IPluginContext sent = plugin.Context;
            sent.scp = GdtFile.AnalysedRecord();

            plugin.Send(sent);

            string result = Assert.Single(Directory.GetFiles(Path.Combine(Root, "pdf", "out"), "*.GDT"));
            // Field 6305 carries the full path of the PDF, which must sit in the same out folder.
            string pdf = GdtFile.Lines(File.ReadAllBytes(result)).Field(6305);
            Assert.Equal(Path.Combine(Root, "pdf", "out"), Path.GetDirectoryName(pdf));
            // The PDF header shows a real document was rendered, not an empty placeholder file.
            Assert.StartsWith("%PDF", File.ReadAllText(pdf));
        }

        [Fact]
        public void AFileInTheInputFolderThatIsNotARequestIsReportedAsAFileFormatError()
        {
            ITouchPlug plugin = Plugin("notgdt");
            File.WriteAllText(Path.Combine(Root, "notgdt", "in", "note.txt"), "not a GDT file\r\n");

            // Any file that is not a request makes the whole Get fail with a FILE_FORMAT code,
            // whatever its extension.
            PluginException error = Assert.Throws<PluginException>(() => plugin.Get());

            Assert.Equal(PluginExceptionCode.FILE_FORMAT, error.ErrorCode);
        }

        [Fact]
        public void RequestsBesideAFileThatIsNotARequestAreKeptUntilTheyCanBeImported()
        {
            ITouchPlug plugin = Plugin("stray");
            string folder = Path.Combine(Root, "stray", "in");
            File.WriteAllBytes(Path.Combine(folder, "request1.gdt"), GdtFile.Request(3, (3000, "4711"), (3101, "Müller")));
            File.WriteAllText(Path.Combine(folder, "note.txt"), "not a GDT file\r\n");
            File.WriteAllBytes(Path.Combine(folder, "request2.gdt"), GdtFile.Request(3, (3000, "4712"), (3101, "Rossi")));

            // When Get fails, neither request is consumed; once the stray file is gone, both are
            // imported in one call.
            Assert.Throws<PluginException>(() => plugin.Get());
            File.Delete(Path.Combine(folder, "note.txt"));

            Assert.Equal(2, plugin.Get().Count);
        }

        [Fact]
        public void TheSettingsViewEditsTheFoldersAndThePdfSwitch() => Widgets.Tests.FormsHost.Run(() =>
        {
            ITouchPlug plugin = Plugin("view");
            View view = plugin.UserControl;

            // Typing into the entries writes straight into Settings.Parameters, with no save step.
            view.FindByName<Entry>("txtPathFolderIn").Text = "/data/gdt/in";
            view.FindByName<Entry>("txtPathFolderOut").Text = "/data/gdt/result.gdt";
            view.FindByName<CheckBox>("chkPDFEnabled").IsChecked = true;

            // The input path gets a trailing directory separator appended, while the output path
            // is stored exactly as typed.
            Assert.Equal("/data/gdt/in" + Path.DirectorySeparatorChar, plugin.Settings.Parameters[GDT + ".PathFolderIn"]);
            Assert.Equal("/data/gdt/result.gdt", plugin.Settings.Parameters[GDT + ".PathFolderOut"]);
            Assert.Equal(true.ToString(), plugin.Settings.Parameters[GDT + ".PDFEnabled"]);
            // The label text is the key name split into words.
            Assert.Equal("Path Folder In", view.FindByName<Label>("lblPathFolderIn").Text);
        });
    }
}
