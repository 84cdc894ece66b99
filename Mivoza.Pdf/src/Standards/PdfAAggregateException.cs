/*
 * Signals a PdfA failure that groups several PdfAException instances under one error code and
 * message, exposing them through a read-only collection built from the given list.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Standards
{
    public class PdfAAggregateException : PdfAException
    {
        private PdfAExceptionCollection innerExceptions;

        internal PdfAAggregateException(PdfAError errorCode,string message, List<PdfAException> exceptions) : base(errorCode, message)
        {
            this.innerExceptions = new PdfAExceptionCollection(exceptions);
        }

        public PdfAExceptionCollection InnerExceptions
        {
            get
            {
                return innerExceptions;
            }
        }
    }
}
