using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Header plus mapping for one run of consecutive glyph ids, from the first id to the last.
    /// </summary>
    internal class ResourceStack : OtfTable
    {
        private ushort currentUrl;
        private ushort messageID;
        private ResourceResolver lineInstance;

        internal ResourceStack()
        {
        }

        internal ushort SortAddin => this.currentUrl;

        internal ushort ListToolbar => this.messageID;

        internal ResourceResolver CloseControl => this.lineInstance;

        internal static ResourceStack InsertServer(
            System.IO.Stream address,
            uint previousAddress,
            uint outputMap)
        {
            var position = address.Position;
            var instance = new ResourceStack();
            if (previousAddress > 0U)
                instance.IsValid = position + previousAddress <= address.Length;
            instance.currentUrl = PublishDevice(address, ref instance.isValid);
            instance.messageID = PublishDevice(address, ref instance.isValid);
            // This offset is relative to outputMap, not to where this header starts, so the caller
            // must pass the right base.
            var num1 = ExitNetwork(address, ref instance.isValid);
            var num2 = address.Seek(outputMap + num1, System.IO.SeekOrigin.Begin);
            // The count is inclusive of both ends; a first id of 10 and a last id of 14 give 5
            // entries.
            instance.lineInstance = ResourceResolver.InsertServer(address, instance.messageID - (uint)instance.currentUrl + 1U);
            return instance;
        }
    }
}
