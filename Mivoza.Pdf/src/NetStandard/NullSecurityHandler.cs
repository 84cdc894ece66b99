/*
 * Passes data through untouched: strings and streams come back as the same instances, and the
 * stream-copy overload copies bytes unchanged. EncryptData keeps the base pass-through.
 */
using System.IO;
using Mivoza.Pdf.Core.Security;

namespace Mivoza.Pdf.NetStandard
{
	internal class NullSecurityHandler : PdfSecurityHandler
	{
		public NullSecurityHandler()
		{
		}

		internal override byte[] EncryptString(byte[] data, int parentObjectNumber, int parentObjectGeneration)
		{
			return data;
		}

		internal override byte[] DecryptString(byte[] data, int parentObjectNumber, int parentObjectGeneration)
		{
			return data;
		}

		internal override void EncryptStream(Stream data, Stream streamToWriteTo, int parentObjectNumber, int parentObjectGeneration)
		{
			// Copies from the current position of data in 64 KB chunks until Read returns 0.
			byte[] buffer = new byte[65536];
			int n = data.Read(buffer, 0, buffer.Length);

			while (n > 0)
			{
				streamToWriteTo.Write(buffer, 0, n);
				n = data.Read(buffer, 0, buffer.Length);
			}
		}

		internal override Stream EncryptStream(Stream data, int parentObjectNumber, int parentObjectGeneration)
		{
			return data;
		}

		internal override Stream DecryptData(Stream data, int parentObjectNumber, int parentObjectGeneration)
		{
			return data;
		}
	}
}
