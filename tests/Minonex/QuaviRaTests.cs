/*
 * Checks the QuaviRa licence-key helpers. It covers Base32 decoding of key text, refusal of
 * characters outside the key alphabet, a symmetric round trip with the key the encryptor makes
 * itself, and refusal of a master-key block that does not decrypt.
 */
using System.Text;
using QuaviRa;
using Xunit;

namespace Tests.Minonex
{
    public class QuaviRaTests
    {
        [Fact]
        public void DecodesBase32KeyCharactersLeastSignificantBitFirst()
        {
            // '3' is index 1, 'A' index 8: 17 characters give 85 bits, less the 5 padding bits = 10 bytes.
            byte[] bytes = new Base32Decoder().DecodeData("3A222222222222222");
            Assert.Equal(10, bytes.Length);
            // The first ten bits are read little-endian across the first two bytes, so '3' (1)
            // fills bits 0-4 and 'A' (8) fills bits 5-9: 1 | 256 = 257.
            Assert.Equal(1 | (8 << 5), bytes[0] | (bytes[1] << 8));
        }

        [Fact]
        public void RejectsKeysWithCharactersOutsideTheSet()
        {
            // The decoder raises InValidMLKException for this key text rather than returning
            // partial bytes.
            Assert.Throws<InValidMLKException>(() => new Base32Decoder().DecodeData("1OI0"));
        }

        [Fact]
        public void SymmetricEncryptionRoundTripsWithItsGeneratedKey()
        {
            SymmetricEncryptionDecryption crypt = new SymmetricEncryptionDecryption();
            byte[] secret = crypt.EncryptData(Encoding.UTF8.GetBytes("licence data"));
            // EncryptData leaves its generated key in ILDKey, and DecryptData on the same instance
            // uses it to recover the UTF-8 text.
            Assert.NotNull(crypt.ILDKey);
            Assert.Equal("licence data", Encoding.UTF8.GetString(crypt.DecryptData(secret)));
        }

        [Fact]
        public void MasterKeyThatDoesNotDecryptIsRefused()
        {
            Assert.Throws<InValidMLKException>(() => new MLKDecryptor().DecryptData(new byte[16]));
        }
    }
}
