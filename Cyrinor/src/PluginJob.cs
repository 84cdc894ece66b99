/*
 * Pairs an exam with a plugin interface, plus notify and processed flags.
 */
using Cyrinor.database;
using Cyrinor.plugin;

namespace Cyrinor
{
    public struct PluginJob
    {
        public Exam Exam;
        public INTERFACE Interface;

        public bool NotifyUser;
        public bool Processed;
    }
}
