/*
 * Defines the calls every encryption handler answers, with defaults that do nothing: string and
 * stream methods return null, the stream-writing EncryptStream writes nothing, and EncryptData
 * copies bytes unchanged. Incremental writing goes InitializeEncryptor, then EncryptData for each
 * chunk, then FinalizeEncryptor.
 */
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Security
{
	/// <summary>
	/// Represents an abstract data encryption / decryption handler.
	/// </summary>
	public abstract class PdfSecurityHandler
	{
		/// <summary>
		/// Kept for subclasses; DocumentId reads and replaces this same reference.
		/// </summary>
		protected byte[] documentID;

		/// <summary>
		/// Constructs an PdfSecurityHandler object.
		/// </summary>
		public PdfSecurityHandler()
		{
		}

		internal byte[] DocumentId
		{
			get
			{
				return documentID;
			}

			set
			{
				documentID = value;
			}
		}

		internal virtual void Initialize()
		{
		}

		internal virtual byte[] EncryptString(byte[] data, int parentObjectNumber, int parentObjectGeneration)
		{
			return null;
		}

		internal virtual byte[] DecryptString(byte[] data, int parentObjectNumber, int parentObjectGeneration)
		{
			return null;
		}

		internal virtual void InitializeEncryptor(int parentObjectNumber, int parentObjectGeneration)
		{
		}

		/// <summary>
		/// A subclass that does not override this writes its chunks unchanged.
		/// </summary>
		internal virtual void EncryptData(byte[] data, int offset, int count, Stream streamToWriteTo)
		{
			streamToWriteTo.Write(data, offset, count);
		}

		internal virtual void FinalizeEncryptor(Stream streamToWriteTo)
		{
		}

		internal virtual void EncryptStream(Stream data, Stream streamToWriteTo, int parentObjectNumber, int parentObjectGeneration)
		{
		}

		internal virtual Stream EncryptStream(Stream data, int parentObjectNumber, int parentObjectGeneration)
		{
			return null;
		}

		internal virtual Stream DecryptData(Stream data, int parentObjectNumber, int parentObjectGeneration)
		{
			return null;
		}

		internal virtual PdfCosDictionaryContainer GetSecurityInfo()
		{
			return null;
		}
	}
}
