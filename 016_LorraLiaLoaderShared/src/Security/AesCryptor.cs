/*
 * Encrypts and decrypts bytes with AES in CBC mode, deriving the key and IV from the application
 * string. Encrypt and Decrypt both build their Aes through CreateAes, so the same string gives the
 * same key and IV on both sides. Operate then streams the data through the chosen transform.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using TordaLor;

namespace LorraLia.Loader.Shared.Security;

internal sealed class AesCryptor : IKeyedCipher
{
    public byte[] Decrypt(
        string application,
        byte[] encryptedData)
    {
        TordaLor.Guard.ArgumentNotNull(application, "application");
        TordaLor.Guard.ArgumentNotNull(encryptedData, "encryptedData");

        using (var aes = CreateAes(application))
        using (var decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
        {
            return Operate(decryptor, encryptedData);
        }
    }


    public byte[] Encrypt(
        string application,
        byte[] plainData)
    {
        TordaLor.Guard.ArgumentNotNull(application, "application");
        TordaLor.Guard.ArgumentNotNull(plainData, "plainData");

        using (var aes = CreateAes(application))
        using (var encryptor = aes.CreateEncryptor(aes.Key, aes.IV))
        {
            return Operate(encryptor, plainData);
        }
    }

    private static Aes CreateAes(string application)
    {
        var aes = Aes.Create();
        if (aes == null)
        {
            throw new ApplicationException("Failed to create AES");
        }

        // SHA-256 of the UTF-8 string gives a 32-byte key, which makes this AES-256.
        aes.Key = CreateKey(application);
        // BlockSize is 128 bits, so the IV is a 16-byte array of zeros.
        aes.IV = new byte[aes.BlockSize / 8];
        // Zero padding fills the last block with zeros, and Decrypt does not strip them. For
        // example, 20 plain bytes encrypt to 32 bytes and decrypt back to 32, of which the last 12
        // are zero.
        aes.Padding = PaddingMode.Zeros;
        aes.Mode = CipherMode.CBC;

        return aes;
    }

    private static byte[] CreateKey(string application)
    {
        using var sha256 = SHA256.Create();
        return sha256.ComputeHash(Encoding.UTF8.GetBytes(application));
    }

    private static byte[] Operate(ICryptoTransform transform, byte[] data)
    {
        using (var ms = new MemoryStream())
        {
            // Disposing the CryptoStream flushes the final block into ms. Reading ms before this
            // block closes would drop that block.
            using (var cs = new CryptoStream(ms, transform, CryptoStreamMode.Write))
            {
                cs.Write(data, 0, data.Length);
            }

            return ms.ToArray();
        }
    }
}
