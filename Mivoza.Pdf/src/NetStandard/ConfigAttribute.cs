using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Holds two internal flags alongside the dictionary passed to the base class. The flags live
    /// only in fields here and are not written into that dictionary.
    /// </summary>
    internal class ConfigAttribute : TextExtractionContext
    {
        private bool joinEmulator;

        private bool exitServer;

        /// <summary>
        /// Initializes a new instance of the object.
        /// </summary>
        internal ConfigAttribute(PdfCosDictionary address)
            : base(address)
        {
        }

        /// <summary>
        /// Plain field-backed flag that this class never reads or writes on its own.
        /// </summary>
        internal bool JoinEmulator
        {
            get => joinEmulator;

            set => joinEmulator = value;
        }

        internal bool ExitServer
        {
            get => exitServer;

            set => exitServer = value;
        }
    }
}
