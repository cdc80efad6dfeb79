/*
 * Checks that EncryptStringAes gives a different ciphertext each time for the same text and key,
 * and that DecryptStringAes turns either ciphertext back into the text.
 */
using System;
using Dorsavia.Security;
using Xunit;

namespace Tekla.Network.Services.Tests
{
    public class SymmetricEncryptionTests
    {
        [Fact]
        public void SameMessageEncryptsDifferentlyEachTimeAndDecryptsBack()
        {
            Byte[] key = new Byte[32];
            // The fixed seed makes the 32-byte key the same on every run.
            new Random(7).NextBytes(key);

            Byte[] first = SymmetricEncryption.EncryptStringAes("The same note", key);
            Byte[] second = SymmetricEncryption.EncryptStringAes("The same note", key);

            Assert.NotEqual(first, second);
            Assert.Equal("The same note", SymmetricEncryption.DecryptStringAes(first, key));
            Assert.Equal("The same note", SymmetricEncryption.DecryptStringAes(second, key));
        }
    }
}
