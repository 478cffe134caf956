/*
 * Password-keyed AES encryption of byte arrays. The password is hashed into the key, and Encrypt
 * and Decrypt each build a fresh Aes instance with identical fixed settings and push the data
 * through a CryptoStream. Decrypt reverses Encrypt only when given the same password.
 */
using TordaLor;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Security
{
    internal sealed class AesCipher : ICipher
    {
        public byte[] Decrypt(string password, byte[] data)
        {
            Guard.ArgumentNotNull(password, nameof(password));
            Guard.ArgumentNotNull(data, nameof(data));
            // The Aes object and the transform are disposed when the using blocks end, after
            // Transform has returned the complete array.
            using (var aes = CreateAes(password))
            using (var decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
            {
                return Transform(decryptor, data);
            }
        }

        public byte[] Encrypt(string password, byte[] data)
        {
            Guard.ArgumentNotNull(password, nameof(password));
            Guard.ArgumentNotNull(data, nameof(data));
            using (var aes = CreateAes(password))
            using (var encryptor = aes.CreateEncryptor(aes.Key, aes.IV))
            {
                return Transform(encryptor, data);
            }
        }

        private static Aes CreateAes(string password)
        {
            var aes = Aes.Create();
            if (aes == null)
            {
                throw new ApplicationException("Failed to create AES algorithm");
            }

            // SHA-256 yields 32 bytes, so the key is 256-bit whatever the password length.
            aes.Key = DeriveKey(password);
            // A new 16-byte array serves as the IV on both sides, so nothing but the password is
            // needed to decrypt.
            aes.IV = new byte[16];
            // PKCS7 pads to the next whole 16-byte block: 20 bytes encrypt to 32, exactly 16 bytes
            // to 32, and empty input to 16.
            aes.Padding = PaddingMode.PKCS7;
            aes.Mode = CipherMode.CBC;
            return aes;
        }

        private static byte[] DeriveKey(string password)
        {
            return SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(password));
        }

        private static byte[] Transform(ICryptoTransform transform, byte[] data)
        {
            using (var output = new MemoryStream())
            {
                // Disposing the CryptoStream flushes the final padded block into output. ToArray
                // must come after this block closes, or the last block would be missing.
                using (var cryptoStream = new CryptoStream(output, transform, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(data, 0, data.Length);
                }

                return output.ToArray();
            }
        }
    }
}
