using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Parses a fixed block of twelve bytes. Ten of them are kept as signed or unsigned values, and
    /// the last two are read only to step past them.
    /// </summary>
    internal class AddinProvider : OtfTable
    {
        private sbyte lastUserData;
        private sbyte nameToken;
        private byte dataList;
        private sbyte previousId;
        private sbyte managerLength;
        private sbyte currentColor;
        private sbyte managerInstance;
        private sbyte keywordsPosition;
        private sbyte captionSet;
        private sbyte categoryInitialized;

        internal AddinProvider()
        {
            this.tag = 1128418371;
        }

        internal static AddinProvider InsertServer(System.IO.Stream address, uint previousAddress)
        {
            var num = address.Position;
            var instance = new AddinProvider();
            // The length check runs only when a length is given; with zero the fields are still
            // read, and each reader reports a short stream through isValid.
            if (previousAddress > 0U)
                instance.IsValid = num + previousAddress <= address.Length;
            instance.lastUserData = (sbyte)CleanMenu(address, ref instance.isValid);
            instance.nameToken = (sbyte)CleanMenu(address, ref instance.isValid);
            instance.dataList = CleanMenu(address, ref instance.isValid);
            instance.previousId = (sbyte)CleanMenu(address, ref instance.isValid);
            instance.managerLength = (sbyte)CleanMenu(address, ref instance.isValid);
            instance.currentColor = (sbyte)CleanMenu(address, ref instance.isValid);
            instance.managerInstance = (sbyte)CleanMenu(address, ref instance.isValid);
            instance.keywordsPosition = (sbyte)CleanMenu(address, ref instance.isValid);
            instance.captionSet = (sbyte)CleanMenu(address, ref instance.isValid);
            instance.categoryInitialized = (sbyte)CleanMenu(address, ref instance.isValid);
            // These two reads keep the stream position at the end of the block for the next
            // reader.
            CleanMenu(address, ref instance.isValid);
            CleanMenu(address, ref instance.isValid);
            return instance;
        }
    }
}
