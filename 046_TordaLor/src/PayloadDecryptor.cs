using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

internal sealed class PayloadDecryptor
{
    public static Stream DecryptPayload(Stream stream)
    {
        var reader = new BinaryReader(stream);
        var length = reader.ReadUInt16();
        var data = new byte[length];
        reader.Read(data, 0, length);
        var primaryKeyLength = reader.ReadByte();
        var primaryKey = new byte[primaryKeyLength];
        reader.Read(primaryKey, 0, primaryKeyLength);
        for (var i = 0; i < length; i++)
            data[i] = (byte) (data[i] ^ primaryKey[i % primaryKeyLength]);

        var formatVersion = default(byte);
        SymmetricAlgorithm? encryptProvider = default;
        using (var memoryReader = new BinaryReader(new MemoryStream(data, false)))
        {
            memoryReader.ReadString();
            formatVersion = memoryReader.ReadByte();
            var encryptionKey = memoryReader.ReadByte();
            var keyOffset = memoryReader.ReadByte();
            var keyLength = memoryReader.ReadByte();
            var key = new byte[keyLength];
            memoryReader.Read(key, 0, keyLength);
            if (keyOffset >= 64)
            {
                var sign = Assembly.GetExecutingAssembly().GetName().GetPublicKey();
                if (sign == null) throw new InvalidOperationException();
                Buffer.BlockCopy(sign, keyOffset + 12, key, 0, keyLength);
            }
            else
                memoryReader.Read(key, 0, keyLength);

            encryptProvider = CreateAlgorithm(encryptionKey);
            encryptProvider.IV = primaryKey;
            encryptProvider.Key = key;
        }

        var memoryStream = new MemoryStream();
        if ((formatVersion & 2) == 0)
        {
            using (var cryptoStream = new CryptoStream(reader.BaseStream, encryptProvider.CreateDecryptor(), CryptoStreamMode.Read))
            {
                CopyStream(cryptoStream, memoryStream);
            }

            if ((formatVersion & 1) != 0)
            {
                memoryStream.Position = 0L;
                var memory = new MemoryStream();
                PayloadStreamHelper.msxxbvwfud(memoryStream, memory);
                memoryStream = memory;
            }
        }
        else
            CopyStream(reader.BaseStream, memoryStream);
        memoryStream.Position = 0L;
        return memoryStream;
    }

    public static SymmetricAlgorithm CreateAlgorithm(byte algorithmCode) => algorithmCode switch
    {
        1 => DES.Create(),
        2 => Aes.Create(),
        3 => TripleDES.Create(),
        4 => Rijndael.Create(),
        5 => RC2.Create(),
        6 => new CustomSymmetricAlgorithm(),
        _ => throw new NotSupportedException($"Not supported encryption code {algorithmCode}")
    };

    public static void CopyStream(Stream source, Stream destination)
    {
        var buffer = new byte[4096];
        while (true)
        {
            var count = source.Read(buffer, 0, buffer.Length);
            if (count <= 0)
                break;

            destination.Write(buffer, 0, count);
        }
    }
}
