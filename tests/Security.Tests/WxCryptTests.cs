/*
 * Tests wx_crypt round trips, wrong-key decryption and key normalisation, building every instance
 * through one helper that fixes the salt so only the key varies.
 */
using calrira;
using Xunit;

namespace Security.Tests
{
    public class WxCryptTests
    {
        /// <summary>
        /// With a fixed salt, a fresh instance with the same key must decrypt another's output,
        /// which the first test relies on.
        /// </summary>
        private static wx_crypt NewCrypt(string key)
        {
            wx_crypt crypt = new wx_crypt();
            crypt.Key = key;
            crypt.Salt = "salt";
            return crypt;
        }

        [Fact]
        public void EncryptedTextDecryptsWithSameKeyAndSalt()
        {
            wx_crypt crypt = NewCrypt("secret");
            string cryptoText = crypt.Encrypt("hello world");

            Assert.NotEqual("hello world", cryptoText);
            Assert.Equal("hello world", NewCrypt("secret").Decrypt(cryptoText));
            Assert.Equal("hello world", crypt.Decrypt(cryptoText));
            Assert.Equal("héllo wörld", crypt.Decrypt(crypt.Encrypt("héllo wörld")));
        }

        [Fact]
        public void DecryptWithAnotherKeyReturnsNull()
        {
            string cryptoText = NewCrypt("secret").Encrypt("hello world");

            // A wrong key is expected to give null rather than garbled text or an exception.
            Assert.Null(NewCrypt("another").Decrypt(cryptoText));
        }

        [Fact]
        public void GetLegalKeyPadsShortKeyAndCutsLongKey()
        {
            Assert.Equal(5, NewCrypt("").GetLegalKey().Length);

            wx_crypt crypt = NewCrypt("secret");
            Assert.Equal(crypt.GetLegalKey(), crypt.GetLegalKey());

            string longKey = "0123456789abcdefXYZ";
            // Only the first 16 characters should count, so this 19-character key must match its
            // 16-character prefix.
            Assert.Equal(NewCrypt(longKey.Substring(0, 16)).GetLegalKey(), NewCrypt(longKey).GetLegalKey());
        }
    }
}
