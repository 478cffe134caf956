using System;
using System.IO;
using System.Security.Cryptography;

internal sealed class ResourceDecryptor
{
    public static Stream Decrypt(Stream stream)
    {
        var reader = new BinaryReader(stream);
        var headerLength = reader.ReadUInt16();
        var header = new byte[headerLength];
        reader.Read(header, 0, headerLength);
        var ivLength = reader.ReadByte();
        var iv = new byte[ivLength];
        reader.Read(iv, 0, ivLength);
        for (var index = 0; index < headerLength; ++index)
            header[index] ^= iv[index % ivLength];
        var flags = (byte)0;
        SymmetricAlgorithm? encryptionAlgorithm;
        using (var reader2 = new BinaryReader(new MemoryStream(header, false)))
        {
            reader2.ReadString();
            flags = reader2.ReadByte();
            var algorithmCode = reader2.ReadByte();
            var keyOffset = reader2.ReadByte();
            var keyLength = reader2.ReadByte();
            var key = new byte[keyLength];
            reader2.Read(key, 0, keyLength);
            if (keyOffset < 64)
            {
                reader2.Read(key, 0, keyLength);
            }
            else
            {
                var publicKey = System.Reflection.Assembly.GetExecutingAssembly().GetName().GetPublicKey();
                if (publicKey == null)
                    throw new InvalidOperationException();
                Buffer.BlockCopy(publicKey, keyOffset + 12, key, 0, keyLength);
            }

            encryptionAlgorithm = ResourceDecryptor.CreateAlgorithm(algorithmCode);
            encryptionAlgorithm.IV = iv;
            encryptionAlgorithm.Key = key;
        }

        var input = new MemoryStream();
        if ((flags & 2) != 0)
        {
            using var cryptoStream = new CryptoStream(reader.BaseStream, encryptionAlgorithm.CreateDecryptor(), CryptoStreamMode.Read);
            ResourceDecryptor.CopyStream(cryptoStream, input);
            if ((flags & 1) != 0)
            {
                input.Position = 0L;
                var memoryStream = new MemoryStream();
                StreamHelper.ofdgoijfie(input, memoryStream);
                input = memoryStream;
            }
        }
        else if (flags == 1)
        {
            StreamHelper.ofdgoijfie(reader.BaseStream, input);
        }
        else
        {
            ResourceDecryptor.CopyStream(reader.BaseStream, input);
        }

        input.Position = 0L;
        return input;
    }

    public static SymmetricAlgorithm CreateAlgorithm(byte i)
    {
        switch (i)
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
                return new CustomSymmetricAlgorithm();
            default:
                throw new NotSupportedException(string.Format("Not supported encryption code {0}", (object)i));
        }
    }

    public static void CopyStream(Stream input, Stream output)
    {
        var buffer = new byte[4096];
        while (true)
        {
            var count = input.Read(buffer, 0, buffer.Length);
            if (count > 0)
                output.Write(buffer, 0, count);
            else
                break;
        }
    }
}
