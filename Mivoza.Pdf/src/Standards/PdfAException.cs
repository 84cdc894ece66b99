/*
 * Carries a PdfAError code alongside the message, so callers can tell which PdfA check failed.
 */
using Mivoza.Pdf.Core.Exceptions;

namespace Mivoza.Pdf.Standards
{
	public class PdfAException : PdfException
	{
		private PdfAError errorCode;

		public PdfAException(PdfAError errorCode,string message) : base(message)
		{
			this.errorCode = errorCode;
		}

		public PdfAError ErrorCode
		{
			get
			{
				return this.errorCode;
			}
		}
	}
}
