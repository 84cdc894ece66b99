/*
 * Encrypts and decrypts PDF strings and streams with RC4 and builds the matching encryption
 * dictionary. Every call derives a per-object key from GetObjectEncryptionKey, reinitializes the
 * shared stateRC4 through SetupRC4 and XORs the data with the keystream. The same routine
 * therefore serves both directions, and output length always equals input length. The incremental
 * path keeps the keystream indices in m_i and m_j between EncryptData calls.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Security
{
	/// <summary>
	/// Represents a Pdf Rc4 security handler.
	/// </summary>
	public class PdfRc4SecurityHandler : PdfStandardSecurityHandler
	{
		/// <summary>
		/// Keystream indices carried across EncryptData chunks; InitializeEncryptor resets both to
		/// 0.
		/// </summary>
		private int m_i;
		private int m_j;

		/// <summary>
		/// Constructs PdfRc4SecurityHandler object.
		/// </summary>
		public PdfRc4SecurityHandler()
		{
			this.KeySize = 128;
		}

		/// <summary>
		/// Gets or sets the number of bits in the encryption key.
		/// </summary>
		public override int KeySize
		{
			get
			{
				return base.KeySize;
			}

			set
			{
				// Accepts multiples of 8 from 40 to 128, so 44 or 136 throws; with EncryptMetadata
				// false, 40 is refused too.
				if (value < 40 || value > 128 || value % 8 != 0)
				{
					throw new ArgumentOutOfRangeException("KeySize", "Valid values for KeySize property are 40, 48, 56, 64, 72, 80, 88, 96, 104, 112, 120 and 128.");
				}

				if (this.EncryptMetadata == false && value == 40)
				{
					throw new ArgumentOutOfRangeException("KeySize", "When EncryptMetadata is false the only valid value for KeySize property is 128.");
				}

				base.KeySize = value;
			}
		}
		
		/// <summary>
		/// Runs the keystream over stateRC4 with local indices starting at 0, one byte at a time
		/// until ReadByte returns -1, so each call must follow a fresh SetupRC4.
		/// </summary>
		private void EncryptData(Stream source, Stream dest)
		{
			int i = 0;
			int j = 0;
			int b;

			while ((b = source.ReadByte()) != -1)
			{
				i = (i + 1) & 0xFF;
				j = (stateRC4[i] + j) & 0xFF;

				byte k = stateRC4[i];

				stateRC4[i] = stateRC4[j];
				stateRC4[j] = k;

				b ^= stateRC4[(stateRC4[i] + stateRC4[j]) & 0xFF];

				dest.WriteByte((byte)b);
			}
		}

		private PdfStream EncryptData(Stream data)
		{
			PdfBlockStream stream = new PdfBlockStream();
			EncryptData(data, stream);
			return stream;
		}

		internal override byte[] EncryptString(byte[] data, int parentObjectNumber, int parentObjectGeneration)
		{
			byte[] objectKey = GetObjectEncryptionKey(parentObjectNumber, parentObjectGeneration, null);

			SetupRC4(objectKey, 0, objectKey.Length);
			
			byte[] result = new byte[data.Length];

			EncryptRC4(data, 0, data.Length, result);

			return result;
		}

		/// <summary>
		/// Identical to EncryptString, since XOR with the same keystream undoes itself.
		/// </summary>
		internal override byte[] DecryptString(byte[] data, int parentObjectNumber, int parentObjectGeneration)
		{
			byte[] objectKey = GetObjectEncryptionKey(parentObjectNumber, parentObjectGeneration, null);

			SetupRC4(objectKey, 0, objectKey.Length);

			byte[] result = new byte[data.Length];

			EncryptRC4(data, 0, data.Length, result);

			return result;
		}

		internal override void InitializeEncryptor(int parentObjectNumber, int parentObjectGeneration)
		{
			byte[] objectKey = GetObjectEncryptionKey(parentObjectNumber, parentObjectGeneration, null);

			SetupRC4(objectKey, 0, objectKey.Length);

			m_i = 0;
			m_j = 0;
		}

		/// <summary>
		/// Continues the keystream from m_i and m_j, so chunks of 3 and 5 bytes give the same
		/// output as one 8-byte call.
		/// </summary>
		internal override void EncryptData(byte[] data, int offset, int count, Stream streamToWriteTo)
		{
			byte[] tmp = new byte[count];

			for (int i = 0; i < count; i++)
			{
				m_i = (m_i + 1) & 0xFF;
				m_j = (stateRC4[m_i] + m_j) & 0xFF;

				byte k = stateRC4[m_i];

				stateRC4[m_i] = stateRC4[m_j];
				stateRC4[m_j] = k;

				tmp[i] = (byte)(data[offset + i] ^ stateRC4[(stateRC4[m_i] + stateRC4[m_j]) & 0xFF]);
			}

			streamToWriteTo.Write(tmp, 0, count);
		}

		/// <summary>
		/// Nothing is buffered, so there is nothing left to write.
		/// </summary>
		internal override void FinalizeEncryptor(Stream streamToWriteTo)
		{
		}

		internal override void EncryptStream(Stream data, Stream streamToWriteTo, int parentObjectNumber, int parentObjectGeneration)
		{
			byte[] objectKey = GetObjectEncryptionKey(parentObjectNumber, parentObjectGeneration, null);

			SetupRC4(objectKey, 0, objectKey.Length);

			EncryptData(data, streamToWriteTo);
		}

		internal override Stream EncryptStream(Stream data, int parentObjectNumber, int parentObjectGeneration)
		{
			byte[] objectKey = GetObjectEncryptionKey(parentObjectNumber, parentObjectGeneration, null);

			SetupRC4(objectKey, 0, objectKey.Length);

			return EncryptData(data);
		}

		/// <summary>
		/// Reads data from its current position without rewinding it.
		/// </summary>
		internal override Stream DecryptData(Stream data, int parentObjectNumber, int parentObjectGeneration)
		{
			byte[] objectKey = GetObjectEncryptionKey(parentObjectNumber, parentObjectGeneration, null);

			SetupRC4(objectKey, 0, objectKey.Length);

			return EncryptData(data);
		}

		/// <summary>
		/// rvalue is written as /V and value as /R. EncryptMetadata false gives /V 4 and /R 4, with
		/// a /StdCF filter using /V2. Otherwise 40 bits give /V 1 and /R 2, and any other size
		/// gives /V 2 and /R 3. /O, /U and /P are always set.
		/// </summary>
		internal override PdfCosDictionaryContainer GetSecurityInfo()
		{
			int keySize = this.KeySize;
			
			int value;
			int rvalue;

			if (this.EncryptMetadata == false)
			{
				rvalue = 4;
				value = 4;
			}
			else if (this.KeySize == 40)
			{
				rvalue = 1;
				value = 2;
			}
			else
			{
				rvalue = 2;
				value = 3;
			}

			PdfCosDictionaryContainer securityInfo = base.GetSecurityInfo();
			securityInfo["/O"] = new PdfCosString(ownerKey);
			securityInfo["/U"] = new PdfCosString(userKey);
			securityInfo["/P"] = new PdfCosNumber((int)this.Permissions);
			securityInfo["/V"] = new PdfCosNumber(rvalue);
			securityInfo["/R"] = new PdfCosNumber(value);

			if (rvalue == 4 && value == 4)
			{
				securityInfo["/StmF"] = new PdfCosName("/StdCF");
				securityInfo["/StrF"] = new PdfCosName("/StdCF");

				PdfCosDictionary cf = new PdfCosDictionary();
				cf["/CFM"] = new PdfCosName("/V2");
				cf["/AuthEvent"] = new PdfCosName("/DocOpen");
				cf["/Length"] = new PdfCosNumber(keySize);

				PdfCosDictionary stdCF = new PdfCosDictionary();
				stdCF["/StdCF"] = cf;
				securityInfo["/CF"] = stdCF;

				if (this.EncryptMetadata == false)
				{
					securityInfo["/EncryptMetadata"] = new PdfCosBoolean(false);
				}
			}

			return securityInfo;
		}
	}
}
