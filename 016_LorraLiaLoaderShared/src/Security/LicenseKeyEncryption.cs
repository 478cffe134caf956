/*
 * Encrypts and decrypts byte buffers with AES in CBC mode, deriving every cipher parameter from
 * the license key string alone. Both public methods build the same setup and push the buffer
 * through one stream helper; they differ only in which transform they create. A buffer encrypted
 * under one key string is therefore read back only with that string.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using TordaLor;

namespace LorraLia.Loader.Shared.Security
{
    internal sealed class LicenseKeyEncryption : ILicenseKeyEncryption
    {
        public byte[] Decrypt(string licenseKey, byte[] buffer)
        {
            // Guard rejects a null key or buffer before any crypto object is created, while an
            // empty key string still hashes to a full-length key.
            Guard.ArgumentNotNull(licenseKey, nameof(licenseKey));
            Guard.ArgumentNotNull(buffer, nameof(buffer));

            using (var aes = CreateAesAlgorithm(licenseKey))
            using (var encryptor = aes.CreateDecryptor(aes.Key, aes.IV))
            {
                return Decrypt(encryptor, buffer);
            }
        }

        public byte[] Encrypt(string licenseKey, byte[] buffer)
        {
            Guard.ArgumentNotNull(licenseKey, nameof(licenseKey));
            Guard.ArgumentNotNull(buffer, nameof(buffer));

            using (var aes = CreateAesAlgorithm(licenseKey))
            using (var encryptor = aes.CreateEncryptor(aes.Key, aes.IV))
            {
                // The helper named Decrypt just runs whichever transform it receives, which here
                // is the encryptor.
                return Decrypt(encryptor, buffer);
            }
        }

        private static Aes CreateAesAlgorithm(string licenseKey)
        {
            var aes = Aes.Create();
            if (aes == null)
            {
                throw new ApplicationException("Failed to instantiate AES crypto, it's null");
            }
            // SHA-256 yields 32 bytes, which selects AES-256.
            aes.Key = CreateKey(licenseKey);
            // BlockSize is 128 bits, so the IV is a 16-byte array built identically in both
            // directions; nothing besides the key string needs to be stored.
            aes.IV = new byte[aes.BlockSize / 8];
            // PKCS7 padding accepts any input length: 0 bytes encrypt to 16 and 16 bytes to 32.
            // Decrypting with a different key string can fail the padding check and throw
            // CryptographicException.
            aes.Padding = PaddingMode.PKCS7;
            aes.Mode = CipherMode.CBC;
            return aes;
        }

        private static byte[] CreateKey(string licenseKey)
        {
            using (var sha256 = SHA256.Create())
            {
                return sha256.ComputeHash(Encoding.UTF8.GetBytes(licenseKey));
            }
        }

        private static byte[] Decrypt(ICryptoTransform transform, byte[] buffer)
        {
            byte[] encrypted;
            using (MemoryStream ms = new MemoryStream())
            {
                // The CryptoStream must be disposed before ms.ToArray, because disposing flushes
                // the final padded block into ms.
                using (var cs = new CryptoStream(ms, transform, CryptoStreamMode.Write))
                {
                    cs.Write(buffer, 0, buffer.Length);
                }

                encrypted = ms.ToArray();
            }

            return encrypted;
        }
    }
}
