using System.ComponentModel;

namespace Mivoza.Pdf.Graphics.Fonts.Otf
{
    /// <summary>
    /// Keeps the whole table as raw bytes without parsing it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class OtfCffTable : OtfTable
    {
        internal OtfCffTable() => this.tag = 1128678944;

        internal static OtfCffTable Read(System.IO.Stream address, uint previousAddress)
        {
            var position = address.Position;
            var instance = new OtfCffTable();
            if (previousAddress > 0U)
                instance.IsValid = position + previousAddress <= address.Length;
            var available = System.Math.Max(0L, address.Length - position);
            // The buffer is capped to the bytes left in the stream. The count from Read is not
            // checked, so a short read leaves zeros at the end.
            instance.tableData = new byte[System.Math.Min(previousAddress, available)];
            var count = address.Read(instance.tableData, 0, instance.tableData.Length);
            return instance;
        }
    }
}
