/*
 * Declares a factory that creates a save handler or a worklist handler by name; each handler
 * extends the writer or reader contract with an Init method that takes string settings and returns
 * a bool.
 */
using Plugins.Plugin;
using System.Collections.Generic;

namespace Plugins.Plugin.Mixer
{
    public interface IPluginsFactory
    {
        ISaveNotificationHandler Create(string name );
        IWorklistNotificationHandler CreateWklistReader(string name);
    }
    public interface ISaveNotificationHandler : IMwlWriter
    {
        bool Init( Dictionary<string, string> settings );

    }
    public interface IWorklistNotificationHandler : IMwlReader{
        bool Init(Dictionary<string, string> settings);
    }
}
