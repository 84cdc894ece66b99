namespace Cyrinor.uicontrols
{
    // Log entries to help with debugging visually, timing etc.
    internal class Settings
    {
        /// <summary>
        /// Markers written at the start and end of logged sections, to pair them when checking
        /// timing.
        /// </summary>
        public const string LOG_BEGIN = "BEGIN";
        public const string LOG_END = "END";
    }
}
