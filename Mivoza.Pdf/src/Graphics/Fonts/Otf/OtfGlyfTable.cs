/*
 * Reads a table's raw bytes from the stream's current position into tableData, sized to what the
 * stream can supply, and keeps two integers behind internal properties.
 */
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OtfGlyfTable : OtfTable
    {
        private uint uriList;
        private ushort categoryAvailable;

        internal OtfGlyfTable()
        {
            this.tag = 1735162214;
        }

        internal uint UpdateSymbol
        {
            get => this.uriList;
            set => this.uriList = value;
        }

        internal ushort IncreaseAssistant
        {
            get => this.categoryAvailable;
            set => this.categoryAvailable = value;
        }

        internal static OtfGlyfTable Read(System.IO.Stream stream, uint tableLength)
        {
            var position = stream.Position;
            var instance = new OtfGlyfTable();
            // IsValid is set only for a nonzero length; zero leaves it unassigned here.
            if (tableLength > 0U)
                instance.IsValid = position + tableLength <= stream.Length;
            var available = System.Math.Max(0L, stream.Length - position);
            // Example: position 100, stream length 150 and tableLength 80 give IsValid false and a
            // 50-byte buffer.
            instance.tableData = new byte[System.Math.Min(tableLength, available)];
            var count = stream.Read(instance.tableData, 0, instance.tableData.Length);
            return instance;
        }
    }
}
