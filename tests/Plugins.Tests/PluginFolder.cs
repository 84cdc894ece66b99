/*
 * Builds the plug-in test fixture. On module load, HOME is pointed at a folder under a per-process
 * temp root and XDG_DATA_HOME is removed, so the manager's scan of user folders finds only what
 * tests create there. The constructor packs each plug-in's build output into zip archives with a
 * .cab name, adds a second archive of the web plug-in, and only then constructs a TouchPlugManager
 * over the folder. xUnit builds one instance for the whole "Plugins" collection, so every test in
 * it shares this manager and its loaded plug-in objects. SentExam encodes a synthetic 12-lead SCP
 * record for send tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Cyrinor.ECG;
using Cyrinor.plugin;
using Cyrinor.database;
using TAGS = Cyrinor.ECG.SCPDefs.TAGS;
using LEAD = Cyrinor.ECG.SCPDefs.LEAD;

namespace Plugins.Tests
{
    /// <summary>
    /// xUnit creates one PluginFolder for every test class marked [Collection("Plugins")] and does
    /// not run those classes in parallel with each other.
    /// </summary>
    [CollectionDefinition("Plugins")]
    public class PluginsCollection : ICollectionFixture<PluginFolder> { }

    /// <summary>
    /// A plug-in folder holding the built plug-ins packed as TouchPlugManager expects (*.cab zip
    /// archives of the assemblies the host lacks), and the manager that loaded it.
    /// </summary>
    public sealed class PluginFolder
    {
        public const string WEB_APP = "Cyrinor.TouchPlugWebApp";
        public const string FDA_XML = "Cyrinor.FDAXMLplugin";

        /// <summary>
        /// The process id keeps concurrent test runs from sharing archives, homes or uploads.
        /// </summary>
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "Plugins.Tests." + Environment.ProcessId);

        public string Folder { get; }
        public TouchPlugManager Manager { get; }

        /// <summary>
        /// The manager also scans the user's Documents and local application data folders: the
        /// tests give it a home of their own.
        /// </summary>
        [ModuleInitializer]
        internal static void UseOwnHome()
        {
            // Runs before any test code, so the manager sees this home the first time it resolves
            // user folders.
            Directory.CreateDirectory(Path.Combine(Root, "home"));
            Environment.SetEnvironmentVariable("HOME", Path.Combine(Root, "home"));
            // With XDG_DATA_HOME unset, .NET on Unix resolves local application data to
            // HOME/.local/share, which the manager tests rely on.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
        }

        public PluginFolder()
        {
            Folder = Path.Combine(Root, "plugins");
            Directory.CreateDirectory(Folder);
            // Both web archives carry the same plug-in name, so the manager must keep only one of
            // them.
            Pack(Output("WebAppPluginOutput"), Path.Combine(Folder, "TouchPlugWebApp.cab"));
            // A second archive of the same plug-in, under another file name.
            Pack(Output("WebAppPluginOutput"), Path.Combine(Folder, "TouchPlugWebApp-copy.cab"));
            Pack(Output("FDAXMLPluginOutput"), Path.Combine(Folder, "FDAXMLPlugin.cab"));
            // Constructed last, because the manager scans the folder as it is created.
            Manager = new TouchPlugManager(Folder);
        }

        public ITouchPlug Plugin(string name)
        {
            // Single throws when no plug-in or more than one plug-in has the name, so a duplicate
            // load fails every lookup.
            return Manager.Plugins.Single(p => p.Name == name);
        }

        private static string Output(string key)
        {
            // Build output paths come from AssemblyMetadata attributes on the test assembly; a
            // missing or repeated key throws.
            return typeof(PluginFolder).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == key).Value;
        }

        private static void Pack(string pluginOutput, string cab)
        {
            using (ZipArchive zip = ZipFile.Open(cab, ZipArchiveMode.Create))
            {
                // Only top-level DLLs are packed, each stored flat under its file name.
                foreach (string dll in Directory.GetFiles(pluginOutput, "*.dll"))
                {
                    // A DLL already in the test's base directory is left out, because the host
                    // loads it itself.
                    if (!File.Exists(Path.Combine(AppContext.BaseDirectory, Path.GetFileName(dll))))
                    {
                        zip.CreateEntryFromFile(dll, Path.GetFileName(dll));
                    }
                }
            }
        }

        /// <summary>A 12-lead resting exam as the program stores it: its SCP-ECG record in ScpBlob.</summary>
        public static Exam SentExam()
        {
            LEAD[] leads = { LEAD.I, LEAD.II, LEAD.III, LEAD.AVR, LEAD.AVL, LEAD.AVF, LEAD.V1, LEAD.V2, LEAD.V3, LEAD.V4, LEAD.V5, LEAD.V6 };
            SCP2000.LeadSet rhythm = new SCP2000.LeadSet(leads.Length, 5000, 2000, 5000);
            for (int l = 0; l < leads.Length; l++)
            {
                short[] samples = new short[rhythm.SamplesCount];
                for (int i = 0; i < samples.Length; i++)
                {
                    samples[i] = (short)((l + 1) * 20 * Math.Sin(2 * Math.PI * i / 500.0));
                }
                rhythm.Samples[l] = new SCP2000.SamplesLead(leads[l], samples);
            }
            using (SCP2000 record = new SCP2000(SCPDefs.INIT_SESSION.MODE_ALL))
            {
                record.SCPPutString(TAGS.LASTNAME, "Rossi");
                record.SCPPutString(TAGS.FIRSTNAME, "Anna");
                record.SCPPutString(TAGS.ID, "PAT-0001");
                record.SCPPutInteger(TAGS.SEX, (int)SCPDefs.SEX.SEX_FEMALE);
                record.SCPPutDateTime(TAGS.BIRTHDATE, new DateTime(1972, 3, 15));
                record.SCPPutDateTime(TAGS.EXAMHDATE, new DateTime(2024, 6, 10, 9, 31, 5));
                record.SCPPutString(TAGS.ACQ_SERNUM, "HD-0042");
                // Only rhythm data is written; no median set is passed.
                record.SCPPutECG(rhythm, null);
                // The Exam repeats the record's patient fields, and the record is encoded before
                // the using block disposes it.
                return new Exam { PatientId = "PAT-0001", Lastname = "Rossi", Firstname = "Anna", ScpBlob = record.SCPEncode() };
            }
        }
    }
}
