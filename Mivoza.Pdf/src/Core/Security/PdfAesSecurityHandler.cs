/*
 * Encrypts and decrypts PDF strings and streams with AES and builds the matching encryption
 * dictionary. At KeySize 128, key setup is left to the base handler, and each object gets its own
 * key from GetObjectEncryptionKey. At 256, Initialize draws a random 32-byte file key, wraps it
 * under password hashes into UE and OE, seals the permissions into Perms, and all objects share
 * that key. Encryption derives each IV from a seed of GC memory and clock ticks, while decryption
 * reads the IV from the first 16 bytes of the input. At 256 bits, Initialize, VerifyEncyptionKey
 * or SetEncryptionKey must run before any object is processed.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Security
{
	/// <summary>
	/// Represents a Pdf AES security handler.
	/// </summary>
	public class PdfAesSecurityHandler : PdfStandardSecurityHandler
	{
		/// <summary>
		/// When true, the password hashes in GenerateValidationKey and GenerateOwnerKeyEx go
		/// through ComputeStrongHash, and GetSecurityInfo writes /R 6; at KeySize 128 it has no
		/// effect.
		/// </summary>
		private bool m_useEnhancedPasswordValidation = false;

		/// <summary>
		/// Extra bytes for GetObjectEncryptionKey, used only when KeySize is 128.
		/// </summary>
		private readonly byte[] s_sAltT = new byte[] { 0x73, 0x41, 0x6c, 0x54 };

		private Aes m_aes = null;

		/// <summary>
		/// Null until the 256-bit Initialize, VerifyEncyptionKey or SetEncryptionKey fills it; all
		/// 256-bit encryption and decryption use this one array.
		/// </summary>
		private byte[] m_encryptionKey = null;

		/// <summary>
		/// Set only by the 256-bit branch of Initialize; GetSecurityInfo writes each of these only
		/// when it is non-null.
		/// </summary>
		private byte[] m_oe = null;
		private byte[] m_ue = null;
		private byte[] m_perms = null;

		/// <summary>
		/// Holds the cipher across InitializeEncryptor, EncryptData and FinalizeEncryptor, so only
		/// one incremental object can be in progress at a time.
		/// </summary>
		private DataEncryptor m_dataEncryptor = null;

		/// <summary>
		/// Turns each IV seed into the IV actually used; SetEncryptionKey and the 256-bit
		/// Initialize replace it with a fresh instance.
		/// </summary>
		private AesInitVectorGenerator m_dataDecryptor = new AesInitVectorGenerator();

		/// <summary>
		/// Constructs a PdfAesSecurityHandler object.
		/// </summary>
		public PdfAesSecurityHandler()
		{
			this.KeySize = 128;
			m_aes = new Aes();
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
				// Any value other than 128 or 256, such as 192, throws and leaves base.KeySize
				// unchanged.
				switch (value)
				{
					case 128:
					case 256:
						base.KeySize = value;
						break;

					default:
						throw new ArgumentOutOfRangeException("KeySize", "Valid values for KeySize property are 128 and 256.");
				}
			}
		}

		/// <summary>
		/// Gets or sets a boolean that specifies whether an enhanced password validation must be used in the encryption.
		/// </summary>
		public bool UseEnhancedPasswordValidation
		{
			get
			{
				return m_useEnhancedPasswordValidation;
			}

			set
			{
				m_useEnhancedPasswordValidation = value;
			}
		}

		/// <summary>
		/// Keeps the caller's array rather than a copy and starts a fresh IV generator; 256-bit
		/// processing then uses this key for every object.
		/// </summary>
		internal void SetEncryptionKey(byte[] encryptionKey)
		{
			m_encryptionKey = encryptionKey;
			m_dataDecryptor = new AesInitVectorGenerator();
		}

		/// <summary>
		/// At 128 bits all key material comes from base.Initialize, and m_oe, m_ue and m_perms stay
		/// null; at 256 bits documentId is not used.
		/// </summary>
		internal override void Initialize(byte[] documentId)
		{
			if (this.KeySize == 128)
			{
				base.Initialize(documentId);
				return;
			}

			m_dataDecryptor = new AesInitVectorGenerator();

			m_encryptionKey = new byte[32];

			using (System.Security.Cryptography.RandomNumberGenerator random = System.Security.Cryptography.RandomNumberGenerator.Create())
			{
				random.GetBytes(m_encryptionKey);
			}

			// GenerateValidationKey must come first, because it assigns userKey, which
			// GenerateOwnerKeyEx hashes into O and OE.
			GenerateValidationKey(m_encryptionKey);
			GenerateOwnerKeyEx(m_encryptionKey);
			GeneratePermissions(m_encryptionKey);
		}

		/// <summary>
		/// Salt bytes 0..7 go into the U hash and bytes 8..15 into the UE hash, whose result keys
		/// the encryption of the file key. Example: password "abc" gives 3 UTF-8 bytes, so each
		/// hash input is 3 + 8 = 11 bytes; a null password leaves just the 8 salt bytes.
		/// </summary>
		private void GenerateValidationKey(byte[] encryptionKey)
		{
			string userPassword = this.UserPassword;

			if (userPassword == null)
				userPassword = "";

			string userPasswordPrepared = SaslPrep.Prepare(userPassword);
			byte[] userPasswordPreparedBytes = System.Text.Encoding.UTF8.GetBytes(userPasswordPrepared);

			int userPasswordPreparedBytesLength = userPasswordPreparedBytes.Length;

			// At most 127 UTF-8 bytes are kept, so a 200-byte password keeps its first 127, and
			// the cut can fall inside a multibyte character.
			if (userPasswordPreparedBytesLength > 127)
				userPasswordPreparedBytesLength = 127;

			if (userPasswordPreparedBytesLength < userPasswordPreparedBytes.Length)
			{
				byte[] tmp = new byte[userPasswordPreparedBytesLength];
				Buffer.BlockCopy(userPasswordPreparedBytes, 0, tmp, 0, userPasswordPreparedBytesLength);
				userPasswordPreparedBytes = tmp;
			}

			DateTime now = System.DateTime.Now;
			// Seeded with the low 32 bits of the tick count plus 1; GenerateOwnerKeyEx adds 2, so
			// the two methods start from different seeds within one tick.
			Random random = new Random((int)now.Ticks + 1);

			byte[] validationSaltBytes = new byte[16];

			int i;

			for (i = 0; i < validationSaltBytes.Length; i++)
			{
				validationSaltBytes[i] = (byte)random.Next(256);
			}

			// Compute U value.
			byte[] dataToHash = new byte[userPasswordPreparedBytesLength + 8];
			Array.Copy(userPasswordPreparedBytes, 0, dataToHash, 0, userPasswordPreparedBytesLength);
			Array.Copy(validationSaltBytes, 0, dataToHash, userPasswordPreparedBytesLength, 8);

			Hash hash = new Hash();
			byte[] hashValue = hash.Compute256(dataToHash);

			if (m_useEnhancedPasswordValidation == true)
			{
				// A null third argument mixes in no U data, unlike the owner path.
				hashValue = ComputeStrongHash(userPasswordPreparedBytes, hashValue, null);
			}

			// Generate U.
			userKey = new byte[48];

			// U holds the hash and then all 16 salt bytes; this fits in 48 bytes only while the
			// hash is at most 32 bytes, otherwise the copy throws.
			Array.Copy(hashValue, 0, userKey, 0, hashValue.Length);
			Array.Copy(validationSaltBytes, 0, userKey, hashValue.Length, validationSaltBytes.Length);

			// Compute UE.
			dataToHash = new byte[userPasswordPreparedBytesLength + 8];
			Array.Copy(userPasswordPreparedBytes, 0, dataToHash, 0, userPasswordPreparedBytesLength);
			Array.Copy(validationSaltBytes, 8, dataToHash, userPasswordPreparedBytesLength, 8);

			hashValue = hash.Compute256(dataToHash);

			if (m_useEnhancedPasswordValidation == true)
			{
				hashValue = ComputeStrongHash(userPasswordPreparedBytes, hashValue, null);
			}

			// A zero IV with the UE hash as key; the file key is encrypted as two 16-byte blocks
			// at offsets 0 and 16, so it must hold at least 32 bytes.
			byte[] ue = new byte[16];
			m_aes.Setup(true, ue, hashValue);
			m_ue = new byte[32];

			int o = m_aes.ProcessBlock(encryptionKey, 0, m_ue, 0);
			o = m_aes.ProcessBlock(encryptionKey, 16, m_ue, 16);
		}

		/// <summary>
		/// Works like GenerateValidationKey on the owner password, but appends the 48 bytes of
		/// userKey to both hash inputs and passes them to ComputeStrongHash. Example: owner
		/// password "xy" gives 2 + 8 + 48 = 58 bytes per hash input.
		/// </summary>
		private void GenerateOwnerKeyEx(byte[] encryptionKey)
		{
			string ownerPassword = this.OwnerPassword;

			if (ownerPassword == null)
				ownerPassword = "";

			string ownerPasswordPrepared = SaslPrep.Prepare(ownerPassword);
			byte[] ownerPasswordPreparedBytes = System.Text.Encoding.UTF8.GetBytes(ownerPasswordPrepared);

			int ownerPasswordPreparedBytesLength = ownerPasswordPreparedBytes.Length;

			if (ownerPasswordPreparedBytesLength > 127)
				ownerPasswordPreparedBytesLength = 127;

			if (ownerPasswordPreparedBytesLength < ownerPasswordPreparedBytes.Length)
			{
				byte[] tmp = new byte[ownerPasswordPreparedBytesLength];
				Buffer.BlockCopy(ownerPasswordPreparedBytes, 0, tmp, 0, ownerPasswordPreparedBytesLength);
				ownerPasswordPreparedBytes = tmp;
			}

			DateTime now = System.DateTime.Now;
			Random random = new Random((int)now.Ticks + 2);

			byte[] validationSaltBytes = new byte[16];

			int i;

			for (i = 0; i < validationSaltBytes.Length; i++)
			{
				validationSaltBytes[i] = (byte)random.Next(256);
			}

			byte[] dataToHash = new byte[ownerPasswordPreparedBytesLength + 8 + userKey.Length];
			Array.Copy(ownerPasswordPreparedBytes, 0, dataToHash, 0, ownerPasswordPreparedBytesLength);
			Array.Copy(validationSaltBytes, 0, dataToHash, ownerPasswordPreparedBytesLength, 8);
			Array.Copy(userKey, 0, dataToHash, ownerPasswordPreparedBytesLength + 8, userKey.Length);

			Hash hash = new Hash();
			byte[] hashValue = hash.Compute256(dataToHash);

			if (m_useEnhancedPasswordValidation == true)
			{
				hashValue = ComputeStrongHash(ownerPasswordPreparedBytes, hashValue, userKey);
			}

			ownerKey = new byte[48];
			Array.Copy(hashValue, 0, ownerKey, 0, hashValue.Length);
			Array.Copy(validationSaltBytes, 0, ownerKey, hashValue.Length, validationSaltBytes.Length);

			dataToHash = new byte[ownerPasswordPreparedBytesLength + 8 + userKey.Length];
			Array.Copy(ownerPasswordPreparedBytes, 0, dataToHash, 0, ownerPasswordPreparedBytesLength);
			Array.Copy(validationSaltBytes, 8, dataToHash, ownerPasswordPreparedBytesLength, 8);
			Array.Copy(userKey, 0, dataToHash, ownerPasswordPreparedBytesLength + 8, userKey.Length);
			
			hashValue = hash.Compute256(dataToHash);

			if (m_useEnhancedPasswordValidation == true)
			{
				hashValue = ComputeStrongHash(ownerPasswordPreparedBytes, hashValue, userKey);
			}

			// The OE hash, with a zero IV, wraps the same 32-byte file key into m_oe.
			byte[] oe = new byte[16];
			m_aes.Setup(true, oe, hashValue);
			m_oe = new byte[32];

			int o = m_aes.ProcessBlock(encryptionKey, 0, m_oe, 0);
			o = m_aes.ProcessBlock(encryptionKey, 16, m_oe, 16);
		}

		/// <summary>
		/// Bytes 0..7 hold the permissions, low byte first; byte 8 is 'T' or 'F' for
		/// EncryptMetadata; bytes 9..11 are fixed letters; bytes 12..15 are random. The block is
		/// encrypted once with AesEcb under the file key.
		/// </summary>
		private void GeneratePermissions(byte[] encryptionKey)
		{
			byte[] permissionsData = new byte[16];
			// P is a 32-bit signed value; widening it keeps the upper 32 bits set, as /Perms requires.
			long permissions = (int)this.Permissions;

			for (int i = 0; i < 8; i++)
			{
				// Example: Permissions -4 widens to 0xFFFFFFFFFFFFFFFC, giving bytes FC FF FF FF
				// FF FF FF FF.
				permissionsData[i] = (byte)((permissions >> (i * 8)) & 0xFF);
			}

			permissionsData[8] = EncryptMetadata == true ? (byte)'T' : (byte)'F';
			permissionsData[9] = (byte)'a';
			permissionsData[10] = (byte)'d';
			permissionsData[11] = (byte)'b';

			DateTime now = System.DateTime.Now;
			Random random = new Random((int)now.Ticks + 2);

			for (int i = 12; i < permissionsData.Length; i++)
			{
				permissionsData[i] = (byte)random.Next(256);
			}

			m_perms = new byte[16];
			AesEcb aes = new AesEcb();

			aes.Setup(true, encryptionKey);
			aes.ProcessBlock(permissionsData, 0, m_perms, 0);
		}

		internal override byte[] EncryptString(byte[] data, int parentObjectNumber, int parentObjectGeneration)
		{
			long totalMemory = System.GC.GetTotalMemory(false);
			long ticks = DateTime.Now.Ticks + System.Environment.TickCount;

			byte[] initVector = new byte[16];
			// Byte k is (totalMemory >> (7 - k)) & 0xFF, and bytes 8..15 do the same with ticks;
			// with totalMemory 0x1234, byte 0 is 0x24 and byte 7 is 0x34.
			initVector[0] = (byte)((totalMemory >> 7) & 0xFF);
			initVector[1] = (byte)((totalMemory >> 6) & 0xFF);
			initVector[2] = (byte)((totalMemory >> 5) & 0xFF);
			initVector[3] = (byte)((totalMemory >> 4) & 0xFF);
			initVector[4] = (byte)((totalMemory >> 3) & 0xFF);
			initVector[5] = (byte)((totalMemory >> 2) & 0xFF);
			initVector[6] = (byte)((totalMemory >> 1) & 0xFF);
			initVector[7] = (byte)(totalMemory & 0xFF);

			initVector[8] = (byte)((ticks >> 7) & 0xFF);
			initVector[9] = (byte)((ticks >> 6) & 0xFF);
			initVector[10] = (byte)((ticks >> 5) & 0xFF);
			initVector[11] = (byte)((ticks >> 4) & 0xFF);
			initVector[12] = (byte)((ticks >> 3) & 0xFF);
			initVector[13] = (byte)((ticks >> 2) & 0xFF);
			initVector[14] = (byte)((ticks >> 1) & 0xFF);
			initVector[15] = (byte)(ticks & 0xFF);

			initVector = m_dataDecryptor.Generate(initVector);

			// At 128 bits the key depends on object number, generation and s_sAltT; at 256 bits
			// all objects share m_encryptionKey, and both numbers are ignored.
			byte[] key = this.KeySize == 128 ? GetObjectEncryptionKey(parentObjectNumber, parentObjectGeneration, s_sAltT) : m_encryptionKey;

			DataEncryptor cipher = new DataEncryptor(true, key, initVector);

			return cipher.Process(data);
		}

		/// <summary>
		/// Input is 16 IV bytes followed by ciphertext, so 48 bytes yield 32 bytes of ciphertext to
		/// decrypt. Input of 16 bytes or fewer returns null.
		/// </summary>
		internal override byte[] DecryptString(byte[] data, int parentObjectNumber, int parentObjectGeneration)
		{
			byte[] result = null;

			if (data.Length > 16)
			{
				byte[] initVector = new byte[16];
				Array.Copy(data, 0, initVector, 0, initVector.Length);
				byte[] tmpData = new byte[data.Length - initVector.Length];
				Array.Copy(data, initVector.Length, tmpData, 0, tmpData.Length);

				byte[] key = this.KeySize == 128 ? GetObjectEncryptionKey(parentObjectNumber, parentObjectGeneration, s_sAltT) : m_encryptionKey;

				DataEncryptor cipher = new DataEncryptor(false, key, initVector);
				
				// Any exception from Process leaves result null, so callers also get null for data
				// that fails to decrypt.
				try
				{
					result = cipher.Process(tmpData);
				}
				catch
				{
					;
				}
			}

			return result;
		}

		/// <summary>
		/// Uses the same IV and key choice as EncryptString, but the cipher stays in
		/// m_dataEncryptor for the EncryptData and FinalizeEncryptor calls that follow.
		/// </summary>
		internal override void InitializeEncryptor(int parentObjectNumber, int parentObjectGeneration)
		{
			long totalMemory = System.GC.GetTotalMemory(false);
			long ticks = DateTime.Now.Ticks + System.Environment.TickCount;

			byte[] initVector = new byte[16];
			initVector[0] = (byte)((totalMemory >> 7) & 0xFF);
			initVector[1] = (byte)((totalMemory >> 6) & 0xFF);
			initVector[2] = (byte)((totalMemory >> 5) & 0xFF);
			initVector[3] = (byte)((totalMemory >> 4) & 0xFF);
			initVector[4] = (byte)((totalMemory >> 3) & 0xFF);
			initVector[5] = (byte)((totalMemory >> 2) & 0xFF);
			initVector[6] = (byte)((totalMemory >> 1) & 0xFF);
			initVector[7] = (byte)(totalMemory & 0xFF);

			initVector[8] = (byte)((ticks >> 7) & 0xFF);
			initVector[9] = (byte)((ticks >> 6) & 0xFF);
			initVector[10] = (byte)((ticks >> 5) & 0xFF);
			initVector[11] = (byte)((ticks >> 4) & 0xFF);
			initVector[12] = (byte)((ticks >> 3) & 0xFF);
			initVector[13] = (byte)((ticks >> 2) & 0xFF);
			initVector[14] = (byte)((ticks >> 1) & 0xFF);
			initVector[15] = (byte)(ticks & 0xFF);

			initVector = m_dataDecryptor.Generate(initVector);
			
			byte[] key = this.KeySize == 128 ? GetObjectEncryptionKey(parentObjectNumber, parentObjectGeneration, s_sAltT) : m_encryptionKey;

			m_dataEncryptor = new DataEncryptor(true, key, initVector);
		}

		internal override void EncryptData(byte[] data, int offset, int count, Stream streamToWriteTo)
		{
			// Only non-null output from Update is written, so a chunk may write nothing here.
			byte[] bytes = m_dataEncryptor.Update(data, offset, count);

			if (bytes != null)
			{
				streamToWriteTo.Write(bytes, 0, bytes.Length);
			}
		}

		internal override void FinalizeEncryptor(Stream streamToWriteTo)
		{
			byte[] bytes = m_dataEncryptor.Final();

			if (bytes != null)
			{
				streamToWriteTo.Write(bytes, 0, bytes.Length);
			}
		}

		/// <summary>
		/// Reads data from its current position in 1024-byte chunks until Read returns 0, writing
		/// each Update result and then Final's output.
		/// </summary>
		internal override void EncryptStream(Stream data, Stream streamToWriteTo, int parentObjectNumber, int parentObjectGeneration)
		{
			long totalMemory = System.GC.GetTotalMemory(false);
			long ticks = DateTime.Now.Ticks + System.Environment.TickCount;

			byte[] initVector = new byte[16];
			initVector[0] = (byte)((totalMemory >> 7) & 0xFF);
			initVector[1] = (byte)((totalMemory >> 6) & 0xFF);
			initVector[2] = (byte)((totalMemory >> 5) & 0xFF);
			initVector[3] = (byte)((totalMemory >> 4) & 0xFF);
			initVector[4] = (byte)((totalMemory >> 3) & 0xFF);
			initVector[5] = (byte)((totalMemory >> 2) & 0xFF);
			initVector[6] = (byte)((totalMemory >> 1) & 0xFF);
			initVector[7] = (byte)(totalMemory & 0xFF);

			initVector[8] = (byte)((ticks >> 7) & 0xFF);
			initVector[9] = (byte)((ticks >> 6) & 0xFF);
			initVector[10] = (byte)((ticks >> 5) & 0xFF);
			initVector[11] = (byte)((ticks >> 4) & 0xFF);
			initVector[12] = (byte)((ticks >> 3) & 0xFF);
			initVector[13] = (byte)((ticks >> 2) & 0xFF);
			initVector[14] = (byte)((ticks >> 1) & 0xFF);
			initVector[15] = (byte)(ticks & 0xFF);

			initVector = m_dataDecryptor.Generate(initVector);

			byte[] key = this.KeySize == 128 ? GetObjectEncryptionKey(parentObjectNumber, parentObjectGeneration, s_sAltT) : m_encryptionKey;

			DataEncryptor cipher = new DataEncryptor(true, key, initVector);

			byte[] buffer = new byte[1024];
			int n;
			byte[] bytes;

			do
			{
				n = data.Read(buffer, 0, buffer.Length);

				if (n > 0)
				{
					bytes = cipher.Update(buffer, 0, n);

					if (bytes != null)
					{
						streamToWriteTo.Write(bytes, 0, bytes.Length);
					}
				}
			}
			while (n > 0);

			byte[] finalBytes = cipher.Final();

			if (finalBytes != null)
			{
				streamToWriteTo.Write(finalBytes, 0, finalBytes.Length);
			}
		}

		internal override Stream EncryptStream(Stream data, int parentObjectNumber, int parentObjectGeneration)
		{
			PdfBlockStream result = new PdfBlockStream();

			EncryptStream(data, result, parentObjectNumber, parentObjectGeneration);

			return result;
		}

		/// <summary>
		/// Reads Length and rewinds Position to 0, so the stream must be seekable. Input of 16
		/// bytes or fewer gives an empty stream; otherwise the first 16 bytes are the IV, and the
		/// rest is decrypted in 1024-byte chunks.
		/// </summary>
		internal override Stream DecryptData(Stream data, int parentObjectNumber, int parentObjectGeneration)
		{
			PdfBlockStream result = new PdfBlockStream();

			if (data.Length > 16)
			{
				data.Position = 0;

				byte[] initVector = new byte[16];
				int l = data.Read(initVector, 0, initVector.Length);

				byte[] key = this.KeySize == 128 ? GetObjectEncryptionKey(parentObjectNumber, parentObjectGeneration, s_sAltT) : m_encryptionKey;

				DataEncryptor cipher = new DataEncryptor(false, key, initVector);

				byte[] buffer = new byte[1024];
				int n;
				byte[] bytes;

				do
				{
					n = data.Read(buffer, 0, buffer.Length);

					if (n > 0)
					{
						bytes = cipher.Update(buffer, 0, n);

						if (bytes != null)
						{
							result.Write(bytes, 0, bytes.Length);
						}
					}
				}
				while (n > 0);

				byte[] finalBytes = cipher.Final();

				if (finalBytes != null)
				{
					result.Write(finalBytes, 0, finalBytes.Length);
				}
			}

			return result;
		}

		/// <summary>
		/// Recovers the file key into m_encryptionKey. The user password is hashed with U's salt,
		/// and the owner password with O's salt plus 48 bytes of U; that hash, with a zero IV,
		/// decrypts the 32-byte UE or OE.
		/// </summary>
		internal void VerifyEncyptionKey(bool isUserPassword, byte[] userKey, byte[] userEncryptionKey, byte[] ownerKey, byte[] ownerEncryptionKey, byte[] permissions)
		{
			byte[] validationSaltBytes = new byte[8];
			byte[] permissionsData = new byte[16];
			byte[] dataToHash = null;
			byte[] encryptedKey = null;

			string password = isUserPassword == true ? UserPassword : OwnerPassword;

			if (password == null)
				password = "";

			string passwordPrepared = SaslPrep.Prepare(password);
			byte[] passwordPreparedBytes = System.Text.Encoding.UTF8.GetBytes(passwordPrepared);

			int passwordPreparedBytesLength = passwordPreparedBytes.Length;

			if (passwordPreparedBytesLength > 127)
				passwordPreparedBytesLength = 127;

			byte[] userKeyData = null;

			// U is cut to 48 bytes when longer; both branches read through byte 47 of U or O, so
			// shorter values make Array.Copy throw.
			if (userKey.Length > 48)
			{
				userKeyData = new byte[48];
				Buffer.BlockCopy(userKey, 0, userKeyData, 0, 48);
				userKey = userKeyData;
			}

			if (passwordPreparedBytesLength < passwordPreparedBytes.Length)
			{
				byte[] tmp = new byte[passwordPreparedBytesLength];
				Buffer.BlockCopy(passwordPreparedBytes, 0, tmp, 0, passwordPreparedBytesLength);
				passwordPreparedBytes = tmp;
			}

			if (isUserPassword == true)
			{
				encryptedKey = userEncryptionKey;

				// With a 32-byte hash, bytes 40..47 of U, like those of O below, are the salt half
				// used for UE or OE, so this hash reproduces the key that wrapped the file key.
				Array.Copy(userKey, 40, validationSaltBytes, 0, 8);

				dataToHash = new byte[passwordPreparedBytesLength + 8];
				Array.Copy(passwordPreparedBytes, 0, dataToHash, 0, passwordPreparedBytesLength);
				Array.Copy(validationSaltBytes, 0, dataToHash, passwordPreparedBytesLength, 8);
			}
			else
			{
				encryptedKey = ownerEncryptionKey;

				Array.Copy(ownerKey, 40, validationSaltBytes, 0, 8);

				dataToHash = new byte[passwordPreparedBytesLength + 8 + 48];
				Array.Copy(passwordPreparedBytes, 0, dataToHash, 0, passwordPreparedBytesLength);
				Array.Copy(validationSaltBytes, 0, dataToHash, passwordPreparedBytesLength, 8);
				Array.Copy(userKey, 0, dataToHash, passwordPreparedBytesLength + 8, 48);
			}

			Hash hash = new Hash();
			byte[] hashValue = hash.Compute256(dataToHash);

			// Revision 6 selects ComputeStrongHash here, while key generation decides by
			// UseEnhancedPasswordValidation.
			if (this.Revision == 6)
			{
				if (isUserPassword == true)
				{
					hashValue = ComputeStrongHash(passwordPreparedBytes, hashValue, null);
				}
				else
				{
					hashValue = ComputeStrongHash(passwordPreparedBytes, hashValue, userKey);
				}
			}

			byte[] initVector = new byte[16];

			Aes aes = new Aes();
			aes.Setup(false, initVector, hashValue);

			m_encryptionKey = new byte[32];

			int o = aes.ProcessBlock(encryptedKey, 0, m_encryptionKey, 0);
			o = aes.ProcessBlock(encryptedKey, 16, m_encryptionKey, 16);

			AesEcb permissionsCipher = new AesEcb();
			permissionsCipher.Setup(false, m_encryptionKey);
			permissionsCipher.ProcessBlock(permissions, 0, permissionsData, 0);
		}

		/// <summary>
		/// rvalue is written as /V and value as /R. 256 bits give /V 5 with /AESV3 and /R 5, or /R
		/// 6 under enhanced validation; 128 bits give /V 4, /R 4 and /AESV2. /Length carries
		/// KeySize in bits, and /EncryptMetadata appears only when false.
		/// </summary>
		internal override PdfCosDictionaryContainer GetSecurityInfo()
		{
			int rvalue;
			int value;
			string cfm;

			if (this.KeySize == 256)
			{
				rvalue = 5;
				value = this.UseEnhancedPasswordValidation == true ? 6 : 5;
				cfm = "/AESV3";
			}
			else
			{
				rvalue = 4;
				value = 4;
				cfm = "/AESV2";
			}

			PdfCosDictionaryContainer result = base.GetSecurityInfo();

			if (m_oe != null)
				result["/OE"] = new PdfCosString(m_oe);

			if (m_ue != null)
				result["/UE"] = new PdfCosString(m_ue);

			if (m_perms != null)
				result["/Perms"] = new PdfCosString(m_perms);

			result["/V"] = new PdfCosNumber(rvalue);
			result["/R"] = new PdfCosNumber(value);
			result["/StmF"] = new PdfCosName("/StdCF");
			result["/StrF"] = new PdfCosName("/StdCF");

			PdfCosDictionary cf = new PdfCosDictionary();
			cf["/CFM"] = new PdfCosName(cfm);
			cf["/AuthEvent"] = new PdfCosName("/DocOpen");
			cf["/Length"] = new PdfCosNumber(this.KeySize);

			PdfCosDictionary stdCF = new PdfCosDictionary();
			stdCF["/StdCF"] = cf;
			result["/CF"] = stdCF;

			if (this.EncryptMetadata == false)
			{
				result["/EncryptMetadata"] = new PdfCosBoolean(false);
			}

			return result;
		}
	}
}
