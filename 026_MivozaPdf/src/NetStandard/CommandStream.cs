using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Eight one-byte metrics. Some are read as signed values and some as unsigned, so the casts
    /// must match the field types.
    /// </summary>
    internal class CommandStream : OtfTable
    {
        private byte windowSet;
        private byte fontInitialized;
        private sbyte previousQuery;
        private sbyte nodeToken;
        private byte uriAvailable;
        private sbyte dataCount;
        private sbyte lineLength;
        private byte queryInstance;

        internal CommandStream()
        {
            // The tag is shared with AddinProvider and Memory.
            this.tag = 1128418371;
        }

        internal byte ShowPath => this.windowSet;

        internal byte DisconnectOptions => this.fontInitialized;

        internal sbyte BatchBuildEmulator => this.previousQuery;

        internal sbyte InsertMemory => this.nodeToken;

        internal byte UpdateLine => this.uriAvailable;

        internal sbyte DisableAssistant => this.dataCount;

        internal sbyte RebuildNode => this.lineLength;

        internal byte UnregisterDatabase => this.queryInstance;

        /// <summary>
        /// The stream is left just after the eight bytes, which the format 2 and 5 readers depend
        /// on when they read what follows.
        /// </summary>
        internal static CommandStream InsertServer(System.IO.Stream address, uint previousAddress)
        {
            var position = address.Position;
            var instance = new CommandStream();
            if (previousAddress > 0U)
                instance.IsValid = position + previousAddress <= address.Length;
            instance.windowSet = CleanMenu(address, ref instance.isValid);
            instance.fontInitialized = CleanMenu(address, ref instance.isValid);
            instance.previousQuery = (sbyte)CleanMenu(address, ref instance.isValid);
            instance.nodeToken = (sbyte)CleanMenu(address, ref instance.isValid);
            instance.uriAvailable = CleanMenu(address, ref instance.isValid);
            instance.dataCount = (sbyte)CleanMenu(address, ref instance.isValid);
            instance.lineLength = (sbyte)CleanMenu(address, ref instance.isValid);
            instance.queryInstance = CleanMenu(address, ref instance.isValid);
            return instance;
        }
    }
}
