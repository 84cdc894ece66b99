/*
 * Copies a table's raw bytes from the stream's current position into tableData and records whether
 * its declared length fits in the stream.
 */
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OtfCffTable : OtfTable
    {
        internal OtfCffTable() => this.tag = 1128678944;

        internal static OtfCffTable Read(System.IO.Stream stream, uint tableLength)
        {
            var position = stream.Position;
            var instance = new OtfCffTable();
            if (tableLength > 0U)
                instance.IsValid = position + tableLength <= stream.Length;
            // The zero floor keeps the buffer size non-negative when the position is already past
            // the end.
            var available = System.Math.Max(0L, stream.Length - position);
            instance.tableData = new byte[System.Math.Min(tableLength, available)];
            var count = stream.Read(instance.tableData, 0, instance.tableData.Length);
            return instance;
        }
    }
}
