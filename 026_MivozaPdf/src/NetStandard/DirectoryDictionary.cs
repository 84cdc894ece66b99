using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Table header followed by an array of entries, each with its own subtable.
    /// </summary>
    internal class DirectoryDictionary : OtfTable
    {
        private uint uriList;
        private ushort line;
        private ushort urlCount;
        private SolutionAttribute[] variableID;

        internal DirectoryDictionary()
        {
            this.tag = 1146308935;
        }

        internal uint UpdateSymbol
        {
            get => this.uriList;
            set => this.uriList = value;
        }

        internal ushort ToggleTemplate
        {
            get => this.line;
            set => this.line = value;
        }

        internal ushort ToggleAspect
        {
            get => this.urlCount;
            set => this.urlCount = value;
        }

        internal SolutionAttribute[] EnableServer
        {
            get => this.variableID;
            set => this.variableID = value;
        }

        internal static DirectoryDictionary InsertServer(System.IO.Stream address, uint previousAddress)
        {
            var instance = new DirectoryDictionary();
            if (previousAddress > 0U)
                instance.IsValid = address.Position + previousAddress <= address.Length;
            // This position is taken after the optional length check and before the header is
            // read. Entry offsets are relative to this start.
            var position = address.Position;
            instance.uriList = ExitNetwork(address, ref instance.isValid);
            instance.line = PublishDevice(address, ref instance.isValid);
            instance.urlCount = PublishDevice(address, ref instance.isValid);
            // The entry count comes straight from the header; zero gives an empty array.
            instance.variableID = new SolutionAttribute[instance.line];
            for (var index = 0; index < (int)instance.line; ++index)
                instance.variableID[index] = SolutionAttribute.InsertServer(address, 0, position);
            return instance;
        }
    }
}
