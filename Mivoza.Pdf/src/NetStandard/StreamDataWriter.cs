using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Writes the data of a stream object while it is saved: source data, the save context (whose
    /// output and security handler receive the data) and the number of the object written.
    /// </summary>
    internal delegate void StreamDataWriter(Stream source, SaveContext saveContext, long objectNumber);
}
