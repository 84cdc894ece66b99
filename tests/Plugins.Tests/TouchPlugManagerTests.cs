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
            string[] names = _plugins.Manager.Plugins.Select(p => p.Name).OrderBy(n => n).ToArray();

            Assert.Equal(new[] { PluginFolder.FDA_XML, PluginFolder.WEB_APP }, names);
            Assert.True(_plugins.Plugin(PluginFolder.WEB_APP).Interface.HasFlag(INTERFACE.GET));
            Assert.True(_plugins.Plugin(PluginFolder.WEB_APP).Interface.HasFlag(INTERFACE.SEND));
            Assert.Equal(INTERFACE.SEND, _plugins.Plugin(PluginFolder.FDA_XML).Interface);
        }
    }
}
