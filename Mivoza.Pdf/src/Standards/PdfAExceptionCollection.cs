/*
 * Read-only view over a list of PdfAException objects; only this assembly can create one.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mivoza.Pdf.Standards
{
    public class PdfAExceptionCollection : ReadOnlyCollection<PdfAException>
    {
        internal PdfAExceptionCollection(List<PdfAException> exceptions) : base(exceptions)
        {
        }
    }
}
