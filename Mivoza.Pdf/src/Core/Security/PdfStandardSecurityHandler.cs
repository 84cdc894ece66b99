/*
 * Implements password-based PDF encryption. It derives the owner entry O, the file key and the
 * user entry U from the padded passwords, the permission bits and the document ID. It checks a
 * supplied password against a document's O and U entries, and derives per-object keys from the
 * file key. Initialize must run before GetObjectEncryptionKey, and each of its steps uses the
 * previous step's result. RC4 works through a shared state array that SetupRC4 fills and
 * EncryptRC4 consumes. CreateSecurityHandler reads the encryption dictionary, picks the AES or RC4
 * subclass, and tests the password first as a user password, then as an owner password.
 */
using System;
using System.IO;
using System.Text;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core.Security
{
    public abstract class PdfStandardSecurityHandler : PdfSecurityHandler
    {
        private bool encryptMetadata;
        private string userPassword;
        private string ownerPassword;
        private int keySize;
        private int revision;
        private bool encryptMetadataSet;
        /// <summary>
        /// Permission flags are kept in the low 32 bits of a long. Each Enable property sets or
        /// clears one bit, and the file key hashes exactly these low 32 bits.
        /// </summary>
        private long permissions;
        /// <summary>
        /// File-wide key written by GenerateAuthorizationKey, keySize / 8 bytes long. It keys the U
        /// computation and is the base of every per-object key.
        /// </summary>
        private byte[] userPasswordSideKey;
        /// <summary>
        /// Per-object key length, set by Initialize: keySize / 8 + 5, capped at 16. A 40-bit key
        /// gives 10 bytes, 64 bits gives 13, and 128 bits gives 16.
        /// </summary>
        private int numberOfKeyComponents;
        internal Md5Hash md5;
        /// <summary>
        /// Single-byte form of the user password. IsOwnerPassword replaces it with the password
        /// recovered from O, so that the following user check pads and hashes that recovered value.
        /// </summary>
        private byte[] userPasswordBytes;
        /// <summary>
        /// Padding appended after a password shorter than 32 bytes, and used on its own when a
        /// password is absent.
        /// </summary>
        private byte[] passwordPadding = new byte[]
        {
            0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41, 0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08,
            0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80, 0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A
        };
        /// <summary>
        /// RC4 permutation shared by SetupRC4 and EncryptRC4. Every setup overwrites it, so one
        /// instance can run only one RC4 operation at a time.
        /// </summary>
        protected byte[] stateRC4 = new byte[256];
        /// <summary>
        /// O entry, 32 bytes: either derived by ComputeOValue or copied from a document's /O.
        /// </summary>
        protected byte[] ownerKey = new byte[32];
        private byte[] paddedOwnerPassword = new byte[32];
        /// <summary>
        /// U entry, 32 bytes, derived by UpdateU from the file key.
        /// </summary>
        protected byte[] userKey = new byte[32];
        private byte[] paddedUserPassword = new byte[32];

        public PdfStandardSecurityHandler()
        {
            // All permission bits are set except the lowest two; read as a 32-bit int, this value
            // is -4.
            permissions = 0xFFFFFFFC;
            userPassword = null;
            ownerPassword = null;
            keySize = 128;
            encryptMetadata = true;
        }

        public bool EncryptMetadata
        {
            get
            {
                return encryptMetadata;
            }
            set
            {
                encryptMetadata = value;
                // Encrypting metadata raises a key smaller than 128 bits to 128. Turning it off
                // leaves keySize as it is.
                if (encryptMetadata)
                {
                    if (keySize < 128)
                    {
                        keySize = 128;
                    }
                }
            }
        }

        public string UserPassword
        {
            get
            {
                return userPassword;
            }
            set
            {
                userPassword = value;
                // GeneratePaddedPassword pads this byte form. A null password clears it, and the
                // padding alone is then used.
                userPasswordBytes = userPassword != null ? Mivoza.Pdf.NetStandard.SingleByteEncoding.Shared.Encode(userPassword) : null;
            }
        }

        public string OwnerPassword
        {
            get
            {
                return ownerPassword;
            }
            set
            {
                ownerPassword = value;
            }
        }

        public virtual int KeySize
        {
            get
            {
                return keySize;
            }
            set
            {
                keySize = value;
            }
        }

        public bool EnablePrint
        {
            get
            {
                // Each permission property tests, sets or clears one bit of permissions and leaves
                // the other bits unchanged; this one uses the bit with value 4.
                return (permissions & (long)4) == (long)4;
            }
            set
            {
                if (value != false)
                {
                    permissions |= (long)4;
                }
                else
                {
                    permissions &= ~((long)4);
                }
            }
        }

        public bool HighQualityPrint
        {
            get
            {
                return (permissions & (long)2048) == (long)2048;
            }
            set
            {
                if (value != false)
                {
                    permissions |= (long)2048;
                }
                else
                {
                    permissions &= ~((long)2048);
                }
            }
        }

        public bool EnableDocumentChange
        {
            get
            {
                return (permissions & (long)8) == (long)8;
            }
            set
            {
                if (value != false)
                {
                    permissions |= (long)8;
                }
                else
                {
                    permissions &= ~((long)8);
                }
            }
        }

        public bool EnableAnnotationsAndFieldsEdit
        {
            get
            {
                return (permissions & (long)32) == (long)32;
            }
            set
            {
                if (value != false)
                {
                    permissions |= (long)32;
                }
                else
                {
                    permissions &= ~((long)32);
                }
            }
        }

        public bool EnableFormsFill
        {
            get
            {
                return (permissions & (long)256) == (long)256;
            }
            set
            {
                if (value != false)
                {
                    permissions |= (long)256;
                }
                else
                {
                    permissions &= ~((long)256);
                }
            }
        }

        public bool EnableDocumentAssembly
        {
            get
            {
                return (permissions & (long)1024) == (long)1024;
            }
            set
            {
                if (value != false)
                {
                    permissions |= (long)1024;
                }
                else
                {
                    permissions &= ~((long)1024);
                }
            }
        }

        public bool EnableContentExtraction
        {
            get
            {
                return (permissions & (long)16) == (long)16;
            }
            set
            {
                if (value != false)
                {
                    permissions |= (long)16;
                }
                else
                {
                    permissions &= ~((long)16);
                }
            }
        }

        public bool EnableContentExtractionForAccessibility
        {
            get
            {
                return (permissions & (long)512) == (long)512;
            }
            set
            {
                if (value != false)
                {
                    permissions |= (long)512;
                }
                else
                {
                    permissions &= ~((long)512);
                }
            }
        }

        internal int Revision
        {
            get
            {
                return revision;
            }
            set
            {
                revision = value;
            }
        }

        internal bool IsEncryptMetadataSet
        {
            get
            {
                return encryptMetadataSet;
            }
            set
            {
                encryptMetadataSet = value;
            }
        }

        internal long Permissions
        {
            get
            {
                return permissions;
            }
            set
            {
                permissions = value;
            }
        }

        /// <summary>
        /// With no key passed, O is derived from the owner password instead of being taken from a
        /// document.
        /// </summary>
        internal override void Initialize()
        {
            Initialize(null);
        }

        internal virtual void Initialize(byte[] encryptionKey)
        {
            md5 = new Mivoza.Pdf.NetStandard.Md5Hash();

            // The order of these steps matters: O is encrypted from both padded passwords, the
            // file key hashes O, and U is encrypted with the file key.
            GeneratePaddedPassword();

            // When encryptionKey holds a document's /O entry, O is copied instead of computed.
            ComputeOValue(encryptionKey);

            GenerateAuthorizationKey();

            UpdateU();

            if (keySize == 128)
            {
                numberOfKeyComponents = 16;
            }
            else
            {
                // The per-object key is the file key plus the 5 object and generation bytes,
                // capped at the 16 bytes of an MD5 digest. For example, 96 bits gives min(17, 16)
                // = 16.
                numberOfKeyComponents = System.Math.Min((keySize / 8) + 5, 16);
            }
        }

        private void GeneratePaddedPassword()
        {
            // A null user password pads to the 32 padding bytes alone. Otherwise the password
            // fills the front, cut at 32 bytes, and padding fills the rest.
            if (userPasswordBytes == null)
            {
                System.Array.Copy(passwordPadding, 0, paddedUserPassword, 0, 32);
            }
            else
            {
                System.Array.Copy(userPasswordBytes, 0, paddedUserPassword, 0, System.Math.Min(userPasswordBytes.Length, 32));

                if (userPasswordBytes.Length < 32)
                {
                    System.Array.Copy(passwordPadding, 0, paddedUserPassword, userPassword.Length, 32 - userPasswordBytes.Length);
                }
            }

            byte[] paddedOwnerPasswordBytes = ownerPassword != null ? Mivoza.Pdf.NetStandard.SingleByteEncoding.Shared.Encode(ownerPassword) : null;

            // An empty owner password pads the same way as a missing one.
            if (paddedOwnerPasswordBytes == null || paddedOwnerPasswordBytes.Length == 0)
            {
                System.Array.Copy(passwordPadding, 0, paddedOwnerPassword, 0, 32);
            }
            else
            {
                System.Array.Copy(paddedOwnerPasswordBytes, 0, paddedOwnerPassword, 0, System.Math.Min(paddedOwnerPasswordBytes.Length, 32));

                if(ownerPassword.Length < 32)
                {
                    System.Array.Copy(passwordPadding, 0, paddedOwnerPassword, ownerPassword.Length, 32 - ownerPassword.Length);
                }
            }
        }

        private void GenerateAuthorizationKey()
        {
            // File key length in bytes: 40 bits gives 5, and 128 bits gives 16.
            int numberOfHashBytes = keySize / 8;

            userPasswordSideKey = new byte[numberOfHashBytes];

            System.IO.MemoryStream ms = new System.IO.MemoryStream();

            ms.Write(paddedUserPassword, 0, paddedUserPassword.Length);
            // The hash input is the padded user password, O, the four low permission bytes, the
            // document ID, and four 0xFF bytes when metadata stays unencrypted. This is why O has
            // to be computed before the key.
            ms.Write(ownerKey, 0, ownerKey.Length);

            long lngPermissions = Permissions;

            //Convert to 32-bit signed quentity
            byte[] perm = new byte[4];
            // Low byte first, so 0xFFFFFFFC becomes FC FF FF FF.
            perm[0] = (byte)lngPermissions;
            perm[1] = (byte)(lngPermissions >> 8);
            perm[2] = (byte)(lngPermissions >> 16);
            perm[3] = (byte)(lngPermissions >> 24);

            ms.Write(perm, 0, 4);

            if (documentID != null)
            {
                ms.Write(documentID, 0, documentID.Length);
            }

            if (encryptMetadata == false)
            {
                ms.WriteByte(0xff);
                ms.WriteByte(0xff);
                ms.WriteByte(0xff);
                ms.WriteByte(0xff);
            }


            byte[] mdKeyUnsized = md5.ComputeHash(ms.ToArray());

            // Key sizes other than 40 bits, and revision 3, re-hash the digest 50 times, each time
            // over only its first keySize / 8 bytes. A 40-bit key at any other revision keeps the
            // single digest.
            if ((keySize != 40) || (revision == 3))
            {
                for (int i = 0; i < 50; i++)
                {
                    mdKeyUnsized = md5.ComputeHash(mdKeyUnsized, 0, numberOfHashBytes);

                    md5.Reset();
                }
            }

            System.Array.Copy(mdKeyUnsized, 0, userPasswordSideKey, 0, userPasswordSideKey.Length);
        }

        private void ComputeOValue(byte[] encryptionKey)
        {
            if (encryptionKey == null)
            {
                // O is the padded user password RC4-encrypted with a key cut from the MD5 digest
                // of the padded owner password.
                byte[] md5Data = md5.ComputeHash(paddedOwnerPassword);

                if ((keySize != 40) || (revision == 3))
                {
                    for (int i = 0; i < 50; i++)
                    {
                        // The strengthened form re-hashes the whole 16-byte digest 50 times before
                        // cutting the key.
                        md5Data = md5.ComputeHash(md5Data);
                    }
                }

                byte[] rc4Key = new byte[keySize / 8];
                System.Array.Copy(md5Data, 0, rc4Key, 0, rc4Key.Length);

                SetupRC4(rc4Key, 0, rc4Key.Length);

                EncryptRC4(paddedUserPassword, 0, paddedUserPassword.Length, ownerKey);

                if ((keySize != 40) || (revision == 3))
                {
                    // Runs 19 more passes. Each pass XORs every key byte with the pass number, 1
                    // to 19, and re-encrypts O in place. IsOwnerPassword runs the passes in
                    // reverse, 19 down to 0, to get back the padded user password.
                    for (int i = 1; i < 20; i++)
                    {
                        for (int j = 0; j < rc4Key.Length; j++)
                        {
                            rc4Key[j] = (byte)(md5Data[j] ^ i);
                        }

                        SetupRC4(rc4Key, 0, rc4Key.Length);

                        EncryptRC4(ownerKey, 0, ownerKey.Length, ownerKey);
                    }
                }
            }
            else
            {
                // Exactly 32 bytes are copied, so a key passed in must be at least that long.
                System.Array.Copy(encryptionKey, 0, ownerKey, 0, ownerKey.Length);
            }
        }

        private void UpdateU()
        {
            // In the strengthened form, U is the MD5 digest of the padding and the document ID,
            // encrypted 20 times the way O is, but keyed from the file key.
            if ((keySize != 40) || (revision == 3))
            {
                System.IO.MemoryStream ms = new System.IO.MemoryStream();

                ms.Write(passwordPadding, 0, passwordPadding.Length);
                if (documentID != null)
                {
                    ms.Write(documentID, 0, documentID.Length);
                }

                byte[] mdTemp = md5.ComputeHash(ms.ToArray());

                System.Array.Copy(mdTemp, 0, userKey, 0, 16);

                SetupRC4(userPasswordSideKey, 0, userPasswordSideKey.Length);

                EncryptRC4(userKey, 0, userKey.Length, userKey);

                for (int i = 1; i < 20; i++)
                {
                    for (int j = 0; j < userPasswordSideKey.Length; j++)
                    {
                        // The key for pass i is the file key with each byte XORed with i. mdTemp
                        // is reused as the key buffer, and only its first file-key-length bytes
                        // are passed to SetupRC4.
                        mdTemp[j] = (byte)(userPasswordSideKey[j] ^ i);
                    }

                    SetupRC4(mdTemp, 0, userPasswordSideKey.Length);

                    EncryptRC4(userKey, 0, 16, userKey);
                }

                System.Random random = new System.Random();

                // Only the first 16 bytes of U are fixed. The rest is random, which is why
                // IsUserPassword compares just 16 bytes in this form.
                for (int i = 16; i < 32; i++)
                {
                    userKey[i] = (byte)(random.Next(256));
                }

            }
            else
            {
                // For 40-bit keys outside revision 3, U is the 32 padding bytes RC4-encrypted with
                // the file key.
                SetupRC4(userPasswordSideKey, 0, userPasswordSideKey.Length);

                EncryptRC4(passwordPadding, 0, passwordPadding.Length, userKey);
            }
        }

        /// <summary>
        /// The key is the MD5 digest of the file key, the low three bytes of the object number, the
        /// low two bytes of the generation and the optional salt, cut to numberOfKeyComponents
        /// bytes. Initialize must have run first. For example, object 0x012345 with generation 0
        /// adds 45 23 01 00 00.
        /// </summary>
        protected byte[] GetObjectEncryptionKey(int objectID, int generationNumber, byte[] salt)
        {
            byte[] agsi = new byte[5];

            agsi[0] = ((byte)objectID);
            agsi[1] = ((byte)(objectID >> 8));
            agsi[2] = ((byte)(objectID >> 16));
            agsi[3] = ((byte)generationNumber);
            agsi[4] = ((byte)(generationNumber >> 8));

            System.IO.MemoryStream ms = new System.IO.MemoryStream();

            ms.Write(userPasswordSideKey, 0, userPasswordSideKey.Length);
            ms.Write(agsi, 0, agsi.Length);

            if (salt != null)
            {
                // A given salt follows the five bytes, so the same object gets different keys with
                // and without salt.
                ms.Write(salt, 0, salt.Length);
            }

            byte[] mdReady = md5.ComputeHash(ms.ToArray());

            byte[] agsiKey = new byte[numberOfKeyComponents];

            System.Array.Copy(mdReady, 0, agsiKey, 0, numberOfKeyComponents);

            return agsiKey;
        }

        /// <summary>
        /// Key schedule: the state starts as 0 to 255 in order and is shuffled with key bytes read
        /// from offset, cycling through length bytes. A 5-byte key is therefore repeated about 51
        /// times.
        /// </summary>
        protected void SetupRC4(byte[] key, int offset, int length)
        {
            int counter = 0;
            int x = 0;

            for (int i = 0; i < 256; i++)
            {
                stateRC4[i] = (byte)i;
            }

            for (int i = 0; i < 256; i++)
            {
                x = ((key[counter + offset] + stateRC4[i]) + x) & 0xff;

                byte tempByte = stateRC4[i];
                stateRC4[i] = stateRC4[x];
                stateRC4[x] = tempByte;

                counter = (counter + 1) % length;
            }
        }

        protected void EncryptRC4(byte[] dataIn, int offset, int length, byte[] dataOut)
        {
            // x and y restart at zero on every call, and each caller here runs SetupRC4 right
            // before. Because the output is an XOR, the same call also decrypts. Output goes to
            // dataOut from index 0, and in-place use works because each input byte is read before
            // its output byte is written.
            length += offset;
            int x = 0;
            int y = 0;

            for (int k = offset; k < length; k++)
            {
                x = (x + 1) & 0xff;
                y = (stateRC4[x] + y) & 0xff;

                byte tempByte = stateRC4[x];
                stateRC4[x] = stateRC4[y];
                stateRC4[y] = tempByte;

                dataOut[k - offset] = (byte)(dataIn[k] ^ stateRC4[((stateRC4[x] + stateRC4[y]) & 0xff)]);
            }
        }       

        /// <summary>
        /// The parameters are the document's /U and /O entries. The parameter userPasswordBytes
        /// hides the field of the same name, and the password actually tested is UserPassword.
        /// </summary>
        internal bool IsUserPassword(byte[] userPasswordBytes, byte[] ownerPasswordBytes)
        {
            bool isUser = true;

            if (keySize == 256)
            {
                byte[] vsalt = new byte[8];
                byte[] ksalt = new byte[8];

                // In /U, bytes 32 to 39 hold the validation salt and bytes 40 to 47 the key salt.
                // CreateSecurityProvider has already checked that these entries are at least 48
                // bytes long.
                Array.Copy(userPasswordBytes, 32, vsalt, 0, 8);
                Array.Copy(userPasswordBytes, 40, ksalt, 0, 8);

                string normalizedPassword = SaslPrep.Prepare(userPassword != null ? userPassword : "");

                byte[] passwordBytes = Encoding.UTF8.GetBytes(normalizedPassword);

                // The password is normalized with SaslPrep, encoded as UTF-8 and cut to 127 bytes,
                // so a 200-byte password hashes only its first 127 bytes.
                int pwdLength = (passwordBytes.Length > 127) ? 127 : passwordBytes.Length;

                byte[] newArray = new byte[pwdLength + 8];

                Array.Copy(passwordBytes, 0, newArray, 0, pwdLength);
                Array.Copy(vsalt, 0, newArray, pwdLength, 8);

                Sha256Digest hashAlgorithm = new Sha256Digest();

                // Other revisions compare SHA-256(password + validation salt) directly. Revision 6
                // feeds that hash into ComputeStrongHash.
                byte[] hashedPassword = hashAlgorithm.ComputeHash(newArray);

                //Extra processing for revision 6
                if (revision == 6)
                {
                    if (pwdLength < passwordBytes.Length)
                    {
                        byte[] newPasswordBytes = new byte[pwdLength];

                        Buffer.BlockCopy(passwordBytes, 0, newPasswordBytes, 0, pwdLength);
                        passwordBytes = newPasswordBytes;
                    }
                    // The user check mixes in no /U data, so u is null.
                    hashedPassword = ComputeStrongHash(passwordBytes, hashedPassword, null);
                }

                for (int i = 0; i < 32; ++i)
                {
                    if (userPasswordBytes[i] != hashedPassword[i])
                    {
                        isUser = false;
                        break;
                    }
                }
            }
            else
            {
                // For RC4-style keys the check rebuilds U. Initialize copies /O into ownerKey,
                // derives the file key from the current user password, and the result is compared
                // with /U.
                Initialize(ownerPasswordBytes);

                // A 40-bit key outside revision 3 gives a fully determined 32-byte U. In every
                // other case the computed U has random bytes after the first 16.
                int keyLength = (keySize == 40 && revision != 3) ? 32 : 16;

                for (int i = 0; i < keyLength; i++)
                {
                    if (userPasswordBytes[i] != userKey[i])
                    {
                        isUser = false;
                        break;
                    }
                }
            }

            return isUser;
        }

        internal bool IsOwnerPassword(byte[] ownerPasswordBytes, byte[] userPasswordBytes)
        {
            bool isOwner = true;

            // The parameters arrive in the opposite order from IsUserPassword: /O comes first,
            // then /U.
            if (keySize == 256)
            {
                byte[] vsalt = new byte[8];
                byte[] ksalt = new byte[8];

                //Validation salt is in bytes 32-39;
                Array.Copy(ownerPasswordBytes, 32, vsalt, 0, 8);

                //Key salt is in bytes 40-47;
                Array.Copy(ownerPasswordBytes, 40, ksalt, 0, 8);

                string normalizedPassword = SaslPrep.Prepare(ownerPassword != null ? ownerPassword : "");

                byte[] passwordBytes = Encoding.UTF8.GetBytes(normalizedPassword);

                int pwdLength = (passwordBytes.Length > 127) ? 127 : passwordBytes.Length;

                // The owner hash input is the password, the validation salt from /O, and the first
                // 48 bytes of /U. A 10-byte password gives 10 + 8 + 48 = 66 bytes.
                byte[] newArray = new byte[(pwdLength + 8) + 48];

                Array.Copy(passwordBytes, 0, newArray, 0, pwdLength);
                Array.Copy(vsalt, 0, newArray, pwdLength, 8);
                Array.Copy(userPasswordBytes, 0, newArray, pwdLength + 8, 48);

                Sha256Digest hashAlgorithm = new Sha256Digest();

                byte[] hashedPassword = hashAlgorithm.ComputeHash(newArray);

                if (revision == 6)
                {
                    // ComputeStrongHash receives at most the first 48 bytes of /U, the same bytes
                    // that went into the first hash.
                    if (userPasswordBytes.Length > 48)
                    {
                        byte[] newUserPasswordBytes = new byte[48];
                        Buffer.BlockCopy(userPasswordBytes, 0, newUserPasswordBytes, 0, 48);
                        userPasswordBytes = newUserPasswordBytes;
                    }
                    if (pwdLength < passwordBytes.Length)
                    {
                        byte[] newPasswordBytes = new byte[pwdLength];
                        Buffer.BlockCopy(passwordBytes, 0, newPasswordBytes, 0, pwdLength);
                        passwordBytes = newPasswordBytes;
                    }
                    hashedPassword = ComputeStrongHash(passwordBytes, hashedPassword, userPasswordBytes);
                }

                for (int i = 0; i < 32; ++i)
                {
                    if (ownerPasswordBytes[i] != hashedPassword[i])
                    {
                        isOwner = false;
                        break;
                    }
                }
            }
            else
            {
                // For RC4-style keys, the owner password decrypts O back into the user password,
                // which is then tested as a user password.
                md5 = new Mivoza.Pdf.NetStandard.Md5Hash();

                GeneratePaddedPassword();

                byte[] md5Data = md5.ComputeHash(paddedOwnerPassword);

                if (keySize != 40 || revision == 3)
                {
                    for (int i = 0; i < 50; i++)
                    {
                        md5Data = md5.ComputeHash(md5Data);
                    }
                }

                // The RC4 key is derived exactly as in ComputeOValue, so the passes below invert
                // that encryption.
                byte[] rc4Key = new byte[keySize / 8];
                Array.Copy(md5Data, 0, rc4Key, 0, rc4Key.Length);

                byte[] decryptedKey = new byte[32];
                if ((keySize == 40) && (revision != 3))
                {
                    SetupRC4(rc4Key, 0, rc4Key.Length);
                    EncryptRC4(ownerPasswordBytes, 0, System.Math.Min(ownerPasswordBytes.Length, decryptedKey.Length), decryptedKey);
                }
                else
                {
                    Array.Copy(ownerPasswordBytes, 0, decryptedKey, 0, decryptedKey.Length);

                    // Undoes the 20 passes of ComputeOValue in reverse order. Pass 0 uses the
                    // plain key bytes, because XOR with 0 changes nothing.
                    for (int i = 19; i >= 0; i--)
                    {
                        for (int j = 0; j < rc4Key.Length; j++)
                        {
                            rc4Key[j] = (byte)(md5Data[j] ^ i);
                        }

                        SetupRC4(rc4Key, 0, rc4Key.Length);

                        EncryptRC4(decryptedKey, 0, decryptedKey.Length, decryptedKey);
                    }
                }

                // The recovered 32 bytes replace the user password bytes, so the Initialize inside
                // IsUserPassword copies them whole without padding.
                this.userPasswordBytes = decryptedKey;

                // The owner password is accepted exactly when the user password recovered from O
                // reproduces /U.
                isOwner = IsUserPassword(userPasswordBytes, ownerPasswordBytes);
            }

            return isOwner;
        }

        /// <summary>
        /// Iterated hash. Each round writes password, k and u into k1 64 times and AES-encrypts the
        /// result, using k[16..31] as key and k[0..15] as IV. It then hashes that output with
        /// SHA-256, SHA-384 or SHA-512, chosen by the sum of its first 16 bytes modulo 3. The
        /// result is cut to 32 bytes.
        /// </summary>
        protected byte[] ComputeStrongHash(byte[] password, byte[] k, byte[] u)
        {
            Sha2Hash[] tableArray = new Sha2Hash[3];

            tableArray[0] = new Mivoza.Pdf.NetStandard.Sha256Digest();
            tableArray[1] = new Sha384Sha512Hash(384);
            tableArray[2] = new Sha384Sha512Hash(512);

            // One round fills at most 64 * (127 + 64 + 48) = 15296 bytes, so 65536 bytes are
            // enough. The fill is always a multiple of 64 bytes, so the block loop covers whole
            // 16-byte blocks.
            byte[] k1 = new byte[65536];
            byte[] iv = new byte[16];
            byte[] key = new byte[16];
            int counter = 0;
            int used = 1;
            byte[] mod = new byte[k1.Length];

            // At least 64 rounds run, and used starts at 1 so the first test reads mod[0]. After
            // that, the loop stops once the last encrypted byte is no longer above i - 32: round
            // 64 stops if it is 32 or less, and round 100 if it is 68 or less.
            for (int i = 0; i < 64 || i - 32 < mod[used - 1]; i++)
            {
                counter = 0;
                for (int j = 0; j < 64; j++)
                {
                    Buffer.BlockCopy(password, 0, k1, counter, password.Length);
                    counter += password.Length;
                    Buffer.BlockCopy(k, 0, k1, counter, k.Length);
                    counter += k.Length;
                    if (u != null)
                    {
                        Buffer.BlockCopy(u, 0, k1, counter, u.Length);
                        counter += u.Length;
                    }
                }
                used = counter;

                Buffer.BlockCopy(k, 0, iv, 0, 16);
                Buffer.BlockCopy(k, 16, key, 0, 16);

                Aes c = new Aes();

                c.Setup(true, key, iv);

                counter = 0;
                while (counter < used)
                {
                    c.ProcessBlock(k1, counter, mod, counter);
                    counter += 16;
                }

                int remainder = 0;

                // Reducing modulo 3 at each step gives the same result as the full sum modulo 3.
                // Bytes that sum to 1000 give 1, which picks SHA-384.
                for (int j = 0; j < 16; j++)
                {
                    remainder %= 3;

                    remainder += mod[j] % 3;
                    remainder %= 3;
                }

                k = tableArray[remainder].ComputeHash(mod, 0, used);
            }

            // SHA-384 and SHA-512 rounds leave 48 or 64 bytes, and only the first 32 are returned.
            if (k.Length > 32)
            {
                byte[] newKeyArray = new byte[32];
                Buffer.BlockCopy(k, 0, newKeyArray, 0, 32);
                k = newKeyArray;
            }

            return k;
        }

        internal override byte[] EncryptString(byte[] dataIn, int objectID, int generationNumber)
        {
            return dataIn;
        }

        internal override byte[] DecryptString(byte[] dataIn, int objectID, int generationNumber)
        {
            return dataIn;
        }

        internal override Stream EncryptStream(Stream dataIn, int objectID, int generationNumber)
        {
            return null;
        }

        internal override Stream DecryptData(Stream dataIn, int objectID, int generationNumber)
        {
            return null;
        }

        internal override PdfCosDictionaryContainer GetSecurityInfo()
        {
            // P is cast to int, so the default 0xFFFFFFFC is written as -4.
            PdfCosDictionaryContainer encryptionDictionary = new PdfCosDictionaryContainer()
            {                
                [PdfNames.Filter] = PdfNames.Standard,
                [PdfNames.Length] = new PdfCosNumber(keySize),
                [PdfNames.O] = new PdfCosString(ownerKey),
                [PdfNames.U] = new PdfCosString(userKey),
                [PdfNames.P] = new PdfCosNumber((int)Permissions)
            };

            return encryptionDictionary;
        }

        internal static PdfSecurityHandler CreateSecurityHandler(PdfCosDictionary encryptionDictionary, byte[] documentID, string userPassword)
        {
            // A missing encryption dictionary gives a pass-through handler.
            if (encryptionDictionary == null)
            {
                return new PassThroughSecurityHandler();
            }

            byte[] u;
            byte[] o;
            byte[] ue;
            byte[] oe;
            byte[] perms;

            PdfStandardSecurityHandler handler = CreateSecurityProvider(encryptionDictionary, documentID, userPassword, out u, out o, out ue, out oe, out perms);

            // The one supplied password is tried first as the user password and then as the owner
            // password, because CreateSecurityProvider assigns it to both.
            bool isUser = handler.IsUserPassword(u, o);

            if (!isUser)
            {
                if (!handler.IsOwnerPassword(o, u))
                {
                    throw new PdfInvalidPasswordException("Can not decrypt pdf file. Invalid password.");
                }
            }

            // 256-bit handlers then check the result against UE, OE and Perms through the AES
            // subclass.
            if (handler.KeySize == 256)
            {
                (handler as Mivoza.Pdf.Core.Security.PdfAesSecurityHandler).VerifyEncyptionKey(isUser, u, ue, o, oe, perms);
            }

            return handler;
        }

        internal static PdfStandardSecurityHandler CreateSecurityProvider(
            PdfCosDictionary encryptionDictionary,
            byte[] documentID,
            string userPassword,
            out byte[] u,
            out byte[] o,
            out byte[] ue,
            out byte[] oe,
            out byte[] perms)
        {
            string filter = encryptionDictionary.GetValue("/Filter", "");

            if (filter != "/Standard")
            {
                throw new PdfEncryptionException("Unknown encryption filter.");
            }

            int v = encryptionDictionary.GetValue("/V", -1);
            int r = encryptionDictionary.GetValue("/R", -1);

            // The accepted V/R pairs are 1/2, 1/3, 2/2, 2/3, 4/4, 5/5 and 5/6. Anything else is
            // rejected, including a missing entry read as -1.
            if (!((v == 1 && r == 2) || (v == 1 && r == 3) || (v == 2 && r == 3) || (v == 2 && r == 2) || (v == 5 && r == 5) || (v == 5 && r == 6) || (v == 4 && r == 4)))
            {
                throw new PdfEncryptionException("Unknown encryption algorithm.");
            }

            // /P is read as a number and converted to long, and a missing /P gives -1.
            long permissions = (long)encryptionDictionary.GetValue("/P", -1d);
            int keyLength = encryptionDictionary.GetValue("/Length", -1);

            // V=1 ignores /Length. Other versions need 256, or a multiple of 8 from 40 to 128, so
            // 56 passes and 100 fails.
            if (v != 1 && keyLength != 256 && (keyLength < 40 || keyLength > 128 || keyLength % 8 != 0))
            {
                throw new PdfEncryptionException("Invalid key length.");
            }

            u = encryptionDictionary.GetValue("/U", (byte[])null);

            if (u == null) 
            {
                throw new PdfEncryptionException("/U key is mising.");
            }

            o = encryptionDictionary.GetValue("/O", (byte[])null);

            if (o == null)
            {
                throw new PdfEncryptionException("/O key is mising.");
            }

            // 256-bit entries carry two 8-byte salts after their 32-byte hash, so they need 48
            // bytes.
            int minimumKeyEntryLength = (v != 1 && keyLength == 256) ? 48 : 32;

            if (u.Length < minimumKeyEntryLength || o.Length < minimumKeyEntryLength)
            {
                throw new PdfEncryptionException("Invalid /U or /O key length.");
            }

            ue = encryptionDictionary.GetValue("/UE", (byte[])null);
            oe = encryptionDictionary.GetValue("/OE", (byte[])null);
            perms = encryptionDictionary.GetValue("/Perms", (byte[])null);

            PdfStandardSecurityHandler securityHandler = null;

            // Versions 4 and 5 choose the handler from the crypt filter that /StmF names. A CFM of
            // /AESV2 or /AESV3 gives the AES handler, and any other CFM gives RC4.
            if ((v == 4 && r == 4) || (v == 5 && r == 6) || (v == 5 && r == 5))
            {
                string stmf = encryptionDictionary.GetValue("/StmF", "");

                PdfCosDictionary cryptFilters = encryptionDictionary[PdfNames.CF] as PdfCosDictionary;

                if (cryptFilters != null)
                {
                    PdfCosDictionary cryptFilter = cryptFilters[stmf] as PdfCosDictionary;

                    if (cryptFilter != null)
                    {
                        string cfm = cryptFilter.GetValue("/CFM", "");

                        if (cfm == "/AESV2" || cfm == "/AESV3")
                        {
                            securityHandler = new PdfAesSecurityHandler();

                            // Revision 6 turns on the iterated validation of ComputeStrongHash.
                            if (r == 6)
                            {
                                (securityHandler as PdfAesSecurityHandler).UseEnhancedPasswordValidation = true;
                            }
                        }
                        else
                        {
                            securityHandler = new Mivoza.Pdf.Core.Security.PdfRc4SecurityHandler();
                        }
                    }
                }

                // The EncryptMetadata setter can raise keySize to 128, but KeySize is assigned
                // below and overrides that.
                securityHandler.EncryptMetadata = encryptionDictionary.GetValue("/EncryptMetadata", true);
            }
            else
            {
                securityHandler = new Mivoza.Pdf.Core.Security.PdfRc4SecurityHandler();
            }

            securityHandler.Permissions = permissions;
            securityHandler.Revision = r;
            securityHandler.UserPassword = userPassword;
            // The same password is stored as the owner password, so IsOwnerPassword also tests the
            // supplied password.
            securityHandler.OwnerPassword = userPassword;
            securityHandler.DocumentId = documentID;

            if (v == 1)
            {
                // Version 1 always uses a 40-bit key, whatever /Length says.
                securityHandler.KeySize = 40;
            }
            else
            {
                securityHandler.KeySize = keyLength;
            }

            return securityHandler;
        }
    }
}
