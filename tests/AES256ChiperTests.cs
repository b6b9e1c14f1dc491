using System.IO;
using System.Text;
using SelveVia.Encrypt;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Every test builds its own AES256Chiper, so a mode flag set in one test never carries into
    /// another.
    /// </summary>
    public class AES256ChiperTests
    {
        /// <summary>
        /// The text should span several blocks and end partway through one, so padding on encrypt
        /// and its removal on decrypt both get exercised.
        /// </summary>
        const string LongText = "스캔함 secret 42 — a text of several AES blocks: 94 bytes in UTF-8, not a multiple of 16.";

        /// <summary>
        /// The object initializer sets both mode flags after the constructor has taken the key.
        /// </summary>
        static AES256Chiper Chiper(string key, bool derive, bool cylarelIV)
        {
            return new AES256Chiper(key) { usePasswordDeriveBytes = derive, useCylarelIV = cylarelIV };
        }

        /// <summary>
        /// Three key modes: a password with derivation, a 32-character key used as is, and a
        /// 16-character key with useCylarelIV.
        /// </summary>
        [Theory]
        [InlineData("my-pass", true, false)]
        [InlineData("0123456789abcdef0123456789abcdef", false, false)]
        [InlineData("0123456789abcdef", false, true)]
        public void RoundTripsEveryFormInEachKeyMode(string key, bool derive, bool cylarelIV)
        {
            AES256Chiper chiper = Chiper(key, derive, cylarelIV);

            byte[] encrypted = null;
            chiper.EncryptStringAES256(LongText, ref encrypted);
            string decrypted = null;
            chiper.DecryptStringAES256(encrypted, ref decrypted);
            Assert.Equal(LongText, decrypted);

            // Doubling the text gives the byte overloads an input of a different length from the
            // one the string overloads get.
            byte[] plain = Encoding.UTF8.GetBytes(LongText + LongText);
            byte[] cipherBytes = chiper.EncryptStringAES256(plain);
            Assert.NotEqual(plain, cipherBytes);
            Assert.Equal(plain, chiper.DecryptStringAES256(cipherBytes));

            string base64 = chiper.EncryptStringAES256Base64(LongText);
            Assert.Equal(LongText, chiper.DecryptStringAES256Base64(base64));
            string base64Ref = null;
            chiper.EncryptStringAES256Base64(LongText, ref base64Ref);
            string decryptedRef = null;
            chiper.DecryptStringAES256Base64(base64Ref, ref decryptedRef);
            Assert.Equal(LongText, decryptedRef);

            string dir = Directory.CreateTempSubdirectory().FullName;
            string source = Path.Combine(dir, "plain.bin");
            File.WriteAllBytes(source, plain);
            Assert.True(chiper.EncryptFile(source, Path.Combine(dir, "cipher.bin")));
            Assert.True(chiper.DecryptFile(Path.Combine(dir, "cipher.bin"), Path.Combine(dir, "back.bin")));
            Assert.Equal(plain, File.ReadAllBytes(Path.Combine(dir, "back.bin")));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void FixedIVAndZeroIVGiveDifferentCiphers()
        {
            // The key is the same and only the IV flag differs, so the differing output shows that
            // the flag changes the IV.
            string zeroIV = Chiper("0123456789abcdef", false, false).EncryptStringAES256Base64(LongText);
            string fixedIV = Chiper("0123456789abcdef", false, true).EncryptStringAES256Base64(LongText);

            Assert.NotEqual(zeroIV, fixedIV);
            // A fresh instance with the same flags can decrypt, so the useCylarelIV IV stays the
            // same from one instance to the next.
            Assert.Equal(LongText, Chiper("0123456789abcdef", false, true).DecryptStringAES256Base64(fixedIV));
        }

        [Fact]
        public void EachChiperKeepsItsOwnKeyAndModes()
        {
            AES256Chiper first = Chiper("my-pass", true, false);
            AES256Chiper second = Chiper("0123456789abcdef", false, true);

            string cipher = first.EncryptStringAES256Base64(LongText);
            Assert.NotEqual(cipher, second.EncryptStringAES256Base64(LongText));
            // A new instance with the first one's settings decrypts its output, so the key and
            // modes live in each instance.
            Assert.Equal(LongText, Chiper("my-pass", true, false).DecryptStringAES256Base64(cipher));
        }

        [Fact]
        public void RejectsNullInputAndAKeyOfWrongLength()
        {
            // Assert.Throws matches the exact type, so these calls must raise
            // AES256ChiperException itself and not a wrapped or derived one.
            AES256Chiper chiper = Chiper("my-pass", true, false);
            byte[] output = null;
            string text = null;
            Assert.Throws<AES256ChiperException>(() => chiper.EncryptStringAES256(null, ref output));
            Assert.Throws<AES256ChiperException>(() => chiper.EncryptStringAES256((byte[])null));
            Assert.Throws<AES256ChiperException>(() => chiper.DecryptStringAES256(null, ref text));
            Assert.Throws<AES256ChiperException>(() => chiper.DecryptStringAES256((byte[])null));

            // Without derivation a 17-character key must be refused; the 16- and 32-character keys
            // above are accepted.
            AES256Chiper badKey = Chiper("seventeen-chars!!", false, false);
            Assert.Throws<AES256ChiperException>(() => badKey.EncryptStringAES256("text", ref output));
            Assert.Throws<AES256ChiperException>(() => badKey.EncryptStringAES256(new byte[4]));
            Assert.Throws<AES256ChiperException>(() => badKey.DecryptStringAES256(new byte[16], ref text));
            Assert.Throws<AES256ChiperException>(() => badKey.DecryptStringAES256(new byte[16]));
        }
    }
}
