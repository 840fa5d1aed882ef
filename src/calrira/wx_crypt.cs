/*
 * Encrypts strings to Base64 text and decrypts them back, using RC2 in CBC mode with a fixed IV.
 * Each Encrypt or Decrypt call first turns the Key and Salt strings into key bytes through
 * GetLegalKey, which may rewrite the stored key. Both directions need the same Key and Salt for a
 * round trip.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace calrira
{
    public class wx_crypt
    {
        private SymmetricAlgorithm mCryptoService;
        private string mKey = string.Empty;
        private string mSalt = string.Empty;

        public wx_crypt()
        {
            mCryptoService = new RC2CryptoServiceProvider();
            // Decrypt depends on this same IV, because the ciphertext does not carry it.
            mCryptoService.IV = new byte[8] { 0x0F, 0x6F, 0x13, 0x2E, 0x35, 0xc2, 0xcd, 0xf9 };
            mCryptoService.Mode = CipherMode.CBC;
        }

        public string Key
        {
            set { mKey = value; }
            get { return mKey; }
        }

        public string Salt
        {
            set { mSalt = value; }
            get { return mSalt; }
        }

        /// <summary>
        /// Each character counts as eight bits. Truncating or padding mKey persists, so Key then
        /// returns the adjusted string.
        /// </summary>
        public virtual byte[] GetLegalKey()
        {
            if (mCryptoService.LegalKeySizes.Length > 0)
            {
                int keySize = mKey.Length * 8;
                int minSize = mCryptoService.LegalKeySizes[0].MinSize;
                int maxSize = mCryptoService.LegalKeySizes[0].MaxSize;
                int skipSize = mCryptoService.LegalKeySizes[0].SkipSize;

                if (keySize > maxSize)
                    mKey = mKey.Substring(0, maxSize / 8);
                else if (keySize < maxSize)
                {
                    // Below the minimum the size rises to minSize. Otherwise it rounds up to the
                    // next skip step: 56 bits with skip 16 gives 56 + 8 = 64, padding the key to 8
                    // characters with '*'.
                    int validSize = (keySize <= minSize ? minSize : keySize + (skipSize - keySize % skipSize) % skipSize);

                    if (keySize < validSize)
                        mKey = mKey.PadRight(validSize / 8, '*');
                }
            }

            PasswordDeriveBytes pdb = new PasswordDeriveBytes(mKey, Encoding.ASCII.GetBytes(mSalt));
            // Derives one byte per character of the adjusted key, so the length matches the size
            // chosen above.
            return pdb.GetBytes(mKey.Length);
        }

        public virtual string Encrypt(string plainText)
        {
            byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
            mCryptoService.Key = GetLegalKey();

            ICryptoTransform encryptor = mCryptoService.CreateEncryptor();
            MemoryStream memStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(memStream, encryptor, CryptoStreamMode.Write);
            cryptoStream.Write(plainBytes, 0, plainBytes.Length);
            // Writes the final padded block, which ToArray would otherwise miss.
            cryptoStream.FlushFinalBlock();

            byte[] cryptBytes = memStream.ToArray();
            return Convert.ToBase64String(cryptBytes, 0, cryptBytes.Length);
        }

        public virtual string Decrypt(string cryptoText)
        {
            // Decoding happens before the try, so malformed Base64 throws instead of returning
            // null.
            byte[] cryptBytes = Convert.FromBase64String(cryptoText);
            mCryptoService.Key = GetLegalKey();

            ICryptoTransform decryptor = mCryptoService.CreateDecryptor();

            try
            {
                MemoryStream memStream = new MemoryStream(cryptBytes, 0, cryptBytes.Length);
                CryptoStream cryptStream = new CryptoStream(memStream, decryptor, CryptoStreamMode.Read);
                StreamReader plainStream = new StreamReader(cryptStream);
                return plainStream.ReadToEnd();
            }
            catch
            {
                // A wrong key or corrupt padding gives null rather than an exception.
                return null;
            }
        }
    }
}
