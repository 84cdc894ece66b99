/*
 * Checks how TouchPlugManager discovers plug-ins: from the shared fixture folder with its
 * duplicate archive, from two scanned folders holding archives of the same file name, and from an
 * archive whose entry points outside its folder. The last two build their own folders under the
 * fixture root and construct fresh managers.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Cyrinor.plugin;

namespace Plugins.Tests
{
    [Collection("Plugins")]
    public class TouchPlugManagerTests
    {
        private readonly PluginFolder _plugins;

        public TouchPlugManagerTests(PluginFolder plugins)
        {
            _plugins = plugins;
        }

        [Fact]
        public void PackedPluginsLoadFromThePluginFolderAndADuplicateNameLoadsOnce()
        {
            // Names are sorted so the assertion does not depend on load order.
            string[] names = _plugins.Manager.Plugins.Select(p => p.Name).OrderBy(n => n).ToArray();

            // Three archives yield two names, so the copied archive is loaded only once.
            Assert.Equal(new[] { PluginFolder.FDA_XML, PluginFolder.WEB_APP }, names);
            Assert.True(_plugins.Plugin(PluginFolder.WEB_APP).Interface.HasFlag(INTERFACE.GET));
            Assert.True(_plugins.Plugin(PluginFolder.WEB_APP).Interface.HasFlag(INTERFACE.SEND));
            // The FDA XML plug-in offers sending only, while the web plug-in offers both GET and
            // SEND.
            Assert.Equal(INTERFACE.SEND, _plugins.Plugin(PluginFolder.FDA_XML).Interface);
        }
    
        [Fact]
        public void ArchivesOfOneNameInTwoScannedFoldersLoadEachTheirOwnPlugIn()
        {
            // the user's local application data folder is scanned too once it exists
            string localData = Path.Combine(PluginFolder.Root, "home", ".local");
            // HOME/.local/share is local application data under the fixture's environment, so this
            // folder is scanned alongside the given one.
            string userPlugins = Path.Combine(localData, "share", "touchECG", "plugins");
            string folder = Path.Combine(PluginFolder.Root, "same");
            Directory.CreateDirectory(userPlugins);
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(_plugins.Folder, "FDAXMLPlugin.cab"), Path.Combine(userPlugins, "Same.cab"));
            // Same.cab holds different plug-ins in the two folders; both loading shows extraction
            // is not keyed by archive name alone.
            File.Copy(Path.Combine(_plugins.Folder, "TouchPlugWebApp.cab"), Path.Combine(folder, "Same.cab"));
            try
            {
                TouchPlugManager manager = new TouchPlugManager(folder);

                Assert.Equal(new[] { PluginFolder.FDA_XML, PluginFolder.WEB_APP }, manager.Plugins.Select(p => p.Name).OrderBy(n => n).ToArray());
            }
            finally
            {
                // Removing the folder keeps later managers from scanning it; the escaping test
                // needs the given folder to be scanned first.
                Directory.Delete(localData, true);
            }
        }

        [Fact]
        public void AnArchiveEntryLeadingOutOfItsFolderIsNotExtracted()
        {
            string folder = Path.Combine(PluginFolder.Root, "escaping");
            Directory.CreateDirectory(folder);
            // the tests' home has no Documents or local data folder: the given folder is the first scanned
            string escaped = Path.Combine(Path.GetTempPath(), "touchECG", "0", "escaped.dll");
            // Clears a leftover from an earlier run so the later check reflects only this run.
            File.Delete(escaped);
            using (ZipArchive zip = ZipFile.Open(Path.Combine(folder, "escaping.cab"), ZipArchiveMode.Create))
            {
                using (StreamWriter entry = new StreamWriter(zip.CreateEntry("../escaped.dll").Open())) { entry.Write("x"); }
                // A harmless entry, so the archive still extracts; neither entry yields a plug-in,
                // hence the empty list.
                using (StreamWriter entry = new StreamWriter(zip.CreateEntry("inside.txt").Open())) { entry.Write("x"); }
            }

            TouchPlugManager manager = new TouchPlugManager(folder);

            Assert.Empty(manager.Plugins);
            Assert.False(File.Exists(escaped));
            // The legitimate entry is extracted into a folder named after the archive without its
            // extension.
            Assert.True(File.Exists(Path.Combine(Path.GetTempPath(), "touchECG", "0", "escaping", "inside.txt")));
        }
    }
}
