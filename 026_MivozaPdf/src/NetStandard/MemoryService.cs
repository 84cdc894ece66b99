using Mivoza.Pdf.Graphics.Fonts.Otf;

namespace Mivoza.Pdf.NetStandard
{
    internal class MemoryService : OtfTable
    {
        /// <summary>
        /// This table type has only its tag and no reader.
        /// </summary>
        internal MemoryService() => this.tag = 1195656518;
    }
}
