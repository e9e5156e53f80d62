/*
 * Encrypts and decrypts strings or byte arrays with AES, using a key derived from a shared secret
 * by PBKDF2 (Rfc2898DeriveBytes) with a fixed salt. The public methods check their arguments and
 * pass the work to EncryptAES or DecryptAES, with a DataType that chooses between the raw-byte
 * path and the Base64-string path. Each ciphertext carries its own header: a 4-byte IV length, the
 * IV, and then the encrypted data. ReadByteArray reads that header back during decryption. The
 * same secret must be used in both directions, and string ciphertext must go back through
 * DecryptStringAES.
 */
namespace CalvoMex.Utils
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    public static class Crypto
    {
        #region AES Methods

        /// <summary>
        /// Null and empty text are both rejected, so an empty string cannot be encrypted; the
        /// result is Base64 text of the header plus the ciphertext.
        /// </summary>
        public static string EncryptStringAES(string plainText, string sharedSecret)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                throw new ArgumentNullException("plainText");
            }

            if (string.IsNullOrEmpty(sharedSecret))
            {
                throw new ArgumentNullException("sharedSecret");
            }
            return (string)EncryptAES(plainText, sharedSecret, DataType.String);
        }

        /// <summary>
        /// Expects the Base64 text that EncryptStringAES produces; text that is not valid Base64
        /// fails in Convert.FromBase64String.
        /// </summary>
        public static string DecryptStringAES(string cipherText, string sharedSecret)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                throw new ArgumentNullException("cipherText");
            }

            if (string.IsNullOrEmpty(sharedSecret))
            {
                throw new ArgumentNullException("sharedSecret");
            }
            return (string)DecryptAES(cipherText, sharedSecret, DataType.String);
        }

        /// <summary>
        /// Reads a length-prefixed block: a 4-byte Int32 in the platform's byte order, then that
        /// many bytes. Each single Read must return the full count or it throws, which holds for a
        /// MemoryStream. A negative length makes the array allocation throw.
        /// </summary>
        private static byte[] ReadByteArray(Stream s)
        {
            byte[] rawLength = new byte[sizeof(int)];
            if (s.Read(rawLength, 0, rawLength.Length) != rawLength.Length)
            {
                throw new System.SystemException("Stream did not contain properly formatted byte array");
            }

            byte[] buffer = new byte[BitConverter.ToInt32(rawLength, 0)];
            if (s.Read(buffer, 0, buffer.Length) != buffer.Length) {
                throw new System.SystemException("Did not read byte array properly");
            }

            return buffer;
        }

        /// <summary>
        /// Unlike the string form, an empty array is accepted; it encrypts to one padding block,
        /// giving 4 + 16 + 16 = 36 bytes with the default 16-byte IV.
        /// </summary>
        public static byte[] EncryptBytesAES(byte[] plainBytes, string sharedSecret)
        {
            if (plainBytes == null) {
                throw new ArgumentNullException("plainBytes");
            }

            if (string.IsNullOrEmpty(sharedSecret)) {
                throw new ArgumentNullException("sharedSecret");
            }
            return (byte[])EncryptAES(plainBytes, sharedSecret, DataType.ByteArray);
        }

        public static byte[] DecryptBytesAES(byte[] cipherBytes, string sharedSecret)
        {
            if (cipherBytes == null)
            {
                throw new ArgumentNullException("cipherBytes");
            }

            if (string.IsNullOrEmpty(sharedSecret))
            {
                throw new ArgumentNullException("sharedSecret");
            }
            return (byte[])DecryptAES(cipherBytes, sharedSecret, DataType.ByteArray);
        }

        /// <summary>
        /// Salt used by every key derivation; changing it changes the key, so data encrypted
        /// earlier can no longer be decrypted.
        /// </summary>
        static byte[] _salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

        private enum DataType
        {
            ByteArray,
            String
        };

        /// <summary>
        /// Checks the object against mode, derives the key, and writes the header and ciphertext
        /// into one MemoryStream. Example: a 5-byte UTF-8 string is padded to one 16-byte block, so
        /// the stream holds 4 + 16 + 16 = 36 bytes and Convert.ToBase64String returns 48
        /// characters.
        /// </summary>
        private static object EncryptAES(object plainText, string sharedSecret, DataType mode)
        {
            object retval = null;
            if (plainText == null)
            {
                throw new ArgumentNullException("plainText");
            }

            if (string.IsNullOrEmpty(sharedSecret))
            {
                throw new ArgumentNullException("sharedSecret");
            }

            // The type check comes first, so a mismatched object fails with an ArgumentException
            // here rather than an InvalidCastException in the casts below.
            switch (mode)
            {
                case DataType.ByteArray:
                    if (!(plainText is byte[]))
                    {
                        throw new ArgumentException(string.Format("{0} of {1} requires datatype of {2}", "mode", mode, typeof(byte[])), "plainText");
                    }

                    break;
                case DataType.String:
                    if (!(plainText is string))
                    {
                        throw new ArgumentException(string.Format("{0} of {1} requires datatype of {2}", "mode", mode, typeof(string)), "plainText");
                    }

                    break;
                default:
                    throw new ArgumentException("Invalid enum value.", "mode");
            }

            RijndaelManaged rijAlg = null;
            try
            {
                // The same secret and salt always derive the same key bytes, which is what lets
                // DecryptAES rebuild the key.
                Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(sharedSecret, _salt);
                rijAlg = new RijndaelManaged();
                // KeySize is in bits, so the default of 256 gives a 32-byte key.
                rijAlg.Key = key.GetBytes(rijAlg.KeySize / 8);
                // Reading rijAlg.IV yields a randomly generated IV, so the same input gives
                // different ciphertext on each call.
                ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

                using (MemoryStream memStream = new MemoryStream())
                {
                    // The header is written to memStream before the CryptoStream wraps it, so it
                    // stays unencrypted and DecryptAES can read it first.
                    memStream.Write(BitConverter.GetBytes(rijAlg.IV.Length), 0, sizeof(int));
                    memStream.Write(rijAlg.IV, 0, rijAlg.IV.Length);
                    using (CryptoStream cryptoStream = new CryptoStream(memStream, encryptor, CryptoStreamMode.Write))
                    {
                        switch (mode)
                        {
                            case DataType.ByteArray:
                                byte[] binPlain = (byte[])plainText;
                                cryptoStream.Write(binPlain, 0, binPlain.Length);
                                // Without FlushFinalBlock, the padded last block would not yet be
                                // in memStream when ToArray runs.
                                cryptoStream.FlushFinalBlock();
                                retval = memStream.ToArray();
                                break;
                            case DataType.String:
                                // Disposing the writer flushes it and closes the CryptoStream,
                                // which writes the final block; MemoryStream.ToArray still works
                                // after the stream is closed.
                                using (var swEncrypt = new StreamWriter(cryptoStream))
                                {
                                    // StreamWriter's default encoding is UTF-8 without a
                                    // byte-order mark, and StreamReader's default in DecryptAES
                                    // reads it back.
                                    swEncrypt.Write(plainText);
                                }

                                retval = Convert.ToBase64String(memStream.ToArray());
                                break;
                        }
                    }
                }
            }
            finally
            {
                if (rijAlg != null)
                {
                    // Runs even when encryption throws, and releases the algorithm along with its
                    // key material.
                    rijAlg.Clear();
                }
            }
            return retval;
        }

        /// <summary>
        /// Reverses EncryptAES: decodes Base64 in string mode, rebuilds the key from the secret,
        /// reads the IV header, then decrypts the rest of the stream.
        /// </summary>
        private static object DecryptAES(object cipherText, string sharedSecret, DataType mode)
        {
            object retval = null;
            if (cipherText == null)
            {
                throw new ArgumentNullException("cipherText");
            }

            if (string.IsNullOrEmpty(sharedSecret))
            {
                throw new ArgumentNullException("sharedSecret");
            }

            switch (mode)
            {
                case DataType.ByteArray:
                    if (!(cipherText is byte[]))
                    {
                        throw new ArgumentException(string.Format("{0} of {1} requires datatype of {2}", "mode", mode, typeof(byte[])), "cipherText");
                    }

                    break;
                case DataType.String:
                    if (!(cipherText is string))
                    {
                        throw new ArgumentException(string.Format("{0} of {1} requires datatype of {2}", "mode", mode, typeof(string)), "cipherText");
                    }

                    break;
                default:
                    throw new ArgumentException("Invalid enum value.", "mode");
            }

            RijndaelManaged rijAlg = null;
            try
            {
                Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(sharedSecret, _salt);
                byte[] cipheredBytes = null;
                switch (mode)
                {
                    case DataType.ByteArray:
                        cipheredBytes = (byte[])cipherText;
                        break;
                    case DataType.String:
                        cipheredBytes = Convert.FromBase64String((string)cipherText);
                        break;
                }

                using (MemoryStream memStream = new MemoryStream(cipheredBytes))
                {
                    rijAlg = new RijndaelManaged();
                    // The key must be derived the same way and at the same size as in EncryptAES,
                    // or decryption cannot succeed.
                    rijAlg.Key = key.GetBytes(rijAlg.KeySize / 8);
                    // Reading the IV moves memStream past the header, so the CryptoStream below
                    // sees only ciphertext.
                    rijAlg.IV = ReadByteArray(memStream);
                    ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);
                    using (CryptoStream cryptoStream = new CryptoStream(memStream, decryptor, CryptoStreamMode.Read))
                    {
                        switch (mode)
                        {
                            case DataType.ByteArray:
                                using (MemoryStream plainStream = new MemoryStream())
                                {
                                    cryptoStream.CopyTo(plainStream);
                                    retval = plainStream.ToArray();
                                }

                                break;
                            case DataType.String:
                                using (var srDecrypt = new StreamReader(cryptoStream))
                                {
                                    retval = srDecrypt.ReadToEnd();
                                }

                                break;
                        }
                    }
                }
            }
            finally
            {
                if (rijAlg != null)
                {
                    rijAlg.Clear();
                }
            }
            return retval;
        }

        #endregion AES Methods
    }
}
