using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

internal sealed class StreamDecryptor
{
    public static Stream Decrypt(Stream source)
    {
        var reader = new BinaryReader(source);

        int headerLength = reader.ReadUInt16();
        var header = new byte[headerLength];
        reader.Read(header, 0, headerLength);

        int ivLength = reader.ReadByte();
        var iv = new byte[ivLength];
        reader.Read(iv, 0, iv.Length);

        for (var i = 0; i < headerLength; i++)
        {
            header[i] = (byte)(header[i] ^ iv[i % ivLength]);
        }

        byte flags = 0;
        SymmetricAlgorithm algorithm = null;
        using (var headerReader = new BinaryReader(new MemoryStream(header, false)))
        {
            headerReader.ReadString();
            flags = headerReader.ReadByte();
            var algorithmCode = headerReader.ReadByte();
            var keyOffset = headerReader.ReadByte();
            int keyLength = headerReader.ReadByte();
            var key = new byte[keyLength];
            headerReader.Read(key, 0, keyLength);
            if (keyOffset < 64)
            {
                headerReader.Read(key, 0, keyLength);
            }
            else
            {
                var publicKey = Assembly.GetExecutingAssembly().GetName().GetPublicKey();
                if (publicKey == null)
                {
                    throw new InvalidOperationException();
                }
                Buffer.BlockCopy(publicKey, keyOffset + 12, key, 0, keyLength);
            }

            algorithm = CreateAlgorithm(algorithmCode);
            algorithm.IV = iv;
            algorithm.Key = key;
        }

        var result = new MemoryStream();
        if ((flags & 2) != 0)
        {
            using (var cryptoStream = new CryptoStream(reader.BaseStream, algorithm.CreateDecryptor(), CryptoStreamMode.Read))
            {
                CopyStream(cryptoStream, result);
            }

            if ((flags & 1) != 0)
            {
                result.Position = 0L;
                var decompressed = new MemoryStream();
                SharedHelpers.Decompress(result, decompressed);
                result = decompressed;
            }
        }
        else if (flags == 1)
        {
            SharedHelpers.Decompress(reader.BaseStream, result);
        }
        else
        {
            CopyStream(reader.BaseStream, result);
        }

        result.Position = 0L;
        return result;
    }

    public static SymmetricAlgorithm CreateAlgorithm(byte code)
    {
        switch (code)
        {
            case 1:
                return DES.Create();
            case 2:
                return Aes.Create();
            case 3:
                return TripleDES.Create();
            case 4:
                return Rijndael.Create();
            case 5:
                return RC2.Create();
            case 6:
                // The custom cipher of the hidden-resource chain is not rebuilt.
                throw new NotSupportedException("Custom encryption is not supported");
            default:
                throw new NotSupportedException(string.Format("Not supported encryption code {0}", code));
        }
    }

    public static void CopyStream(Stream source, Stream destination)
    {
        var buffer = new byte[4096];
        while (true)
        {
            var read = source.Read(buffer, 0, buffer.Length);
            if (read <= 0)
            {
                return;
            }
            destination.Write(buffer, 0, read);
        }
    }
}
