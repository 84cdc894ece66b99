using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// A five-byte metrics record, read in order. The third and fourth values are signed.
    /// </summary>
    internal class Memory : OtfTable
    {
        private byte windowSet;
        private byte fontInitialized;
        private sbyte dataLength;
        private sbyte lastNode;
        private byte lockPosition;

        internal Memory()
        {
            this.tag = 1128418371;
        }

        internal byte ShowPath => this.windowSet;

        internal byte DisconnectOptions => this.fontInitialized;

        internal sbyte AddAssistant => this.dataLength;

        internal sbyte BuildImage => this.lastNode;

        internal byte RemoveAssembly => this.lockPosition;

        internal static Memory InsertServer(System.IO.Stream address, uint previousAddress)
        {
            var position = address.Position;
            var instance = new Memory();
            if (previousAddress > 0U)
                instance.IsValid = position + (long)previousAddress <= address.Length;
            instance.windowSet = CleanMenu(address, ref instance.isValid);
            instance.fontInitialized = CleanMenu(address, ref instance.isValid);
            instance.dataLength = (sbyte)CleanMenu(address, ref instance.isValid);
            instance.lastNode = (sbyte)CleanMenu(address, ref instance.isValid);
            instance.lockPosition = CleanMenu(address, ref instance.isValid);
            return instance;
        }
    }
}
