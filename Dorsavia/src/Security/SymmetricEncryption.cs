using System;
using System.IO;
using System.Security.Cryptography;
using Dorsavia.IO;
using System.Text;

namespace Dorsavia.Security
{
    /// <summary>
    /// Offers utility for encrypting bytes with a symmetric key.
    /// </summary>
    public sealed class SymmetricEncryption
    {
        /// <summary>
        /// Create a new instance.
        /// </summary>
        private SymmetricEncryption()
        {
        }

        /// <summary>
        /// Encrypt text using a symmetric algorithm.
        /// </summary>
        /// <param name="data">The string to encrypt.</param>
        /// <param name="key">The key to use for encrypting the string.</param>
        /// <returns>The encrypted text.</returns>
        public static Byte[] EncryptStringAes(String data, Byte[] key)
        {
            Byte[] dataBytes = Encoding.UTF8.GetBytes(data);
            return EncryptAes(dataBytes, key);
        }

        /// <summary>
        /// Encrypt bytes using a symmetric algorithm.
        /// </summary>
        /// <param name="data">The bytes to encrypt.</param>
        /// <param name="key">The key to use for encrypting the string.</param>
        /// <returns>The encrypted bytes, preceded by the random initialization vector they were encrypted with.</returns>
        public static Byte[] EncryptAes(Byte[] data, Byte[] key)
        {
            Byte[] encrypted = null;
            AesManaged aes = null;
            MemoryStream ms = null;
            CryptoStream cs = null;
            try
            {
                aes = new AesManaged();
                aes.Padding = PaddingMode.PKCS7;
                aes.KeySize = key.Length * 8;
                aes.Key = key;
                aes.GenerateIV();

                ICryptoTransform encryptor = aes.CreateEncryptor();

                ms = new MemoryStream();
                ms.Write(aes.IV, 0, aes.IV.Length);
                cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
                cs.Write(data, 0, data.Length);
            }
            finally
            {
                if (cs != null)
                {
                    cs.Close();
                }
                if (ms != null)
                {
                    ms.Close();
                }
                if (aes != null)
                {
                    aes.Clear();
                }
            }
            encrypted = ms.ToArray();
        
            return encrypted;
        }
        
        /// <summary>
        /// Decrypt bytes that have been encrypted using a symmetric algorithm.
        /// </summary>
        /// <param name="encrypted">The bytes to decrypt.</param>
        /// <param name="key">The key used to encrypt the string.</param>
        /// <returns>The decrypted string.</returns>
        public static String DecryptStringAes(Byte[] encrypted, Byte[] key)
        {
            String result = null;
            Byte[] data = DecryptAes(encrypted, key);
            if (data != null)
            {
                result = Encoding.UTF8.GetString(data);
            }
            return result;
        }

        /// <summary>
        /// Decrypt bytes that have been encrypted using a symmetric algorithm.
        /// </summary>
        /// <param name="encrypted">The bytes to decrypt, preceded by their initialization vector.</param>
        /// <param name="key">The key used to encrypt the bytes.</param>
        /// <returns>The decrypted bytes.</returns>
        public static Byte[] DecryptAes(Byte[] encrypted, Byte[] key)
        {
            Byte[] decrypted = null;
            AesManaged aes = null;
            MemoryStream ms = null;
            CryptoStream cs = null;
            try
            {
                aes = new AesManaged();
                aes.Padding = PaddingMode.PKCS7;
                aes.KeySize = key.Length * 8;
                aes.Key = key;
                Byte[] iv = new Byte[aes.BlockSize / 8];
                Array.Copy(encrypted, iv, iv.Length);
                aes.IV = iv;

                ICryptoTransform decryptor = aes.CreateDecryptor();

                ms = new MemoryStream();
                cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Write);
                cs.Write(encrypted, iv.Length, encrypted.Length - iv.Length);
            }
            finally
            {
                if (cs != null)
                {
                    cs.Close();
                }
                if (ms != null)
                {
                    ms.Close();
                }
                if (aes != null)
                {
                    aes.Clear();
                }
            }
            decrypted = ms.ToArray();

            return decrypted;
        }

        /// <summary>
        /// Get initialization vector derived from the key by repeating the key bytes.
        /// </summary>
        /// <param name="key">The key to generate IV for.</param>
        /// <param name="blockSize">The bit size of a block of IV. Typically 128.</param>
        /// <returns>The octet array acting as initialization vector, and whose length equals blockSize/8.</returns>
        private static Byte[] GetInitializationVector(Byte[] key, int blockSize)
        {
            int blockOctets = (int) (blockSize / 8);
            Byte[] iv = new Byte[blockOctets];

            int fillIndex = 0;
            while (fillIndex < blockOctets)
            {
                int nextFillCount = blockOctets - fillIndex;
                int copyCount = nextFillCount > key.Length ? key.Length : nextFillCount;
                Array.Copy(key, 0, iv, fillIndex, copyCount);
                fillIndex += copyCount;
            }
            return iv;
        }
    }
}
