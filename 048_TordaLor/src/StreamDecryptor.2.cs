using System;
using System.IO;
using System.Security.Cryptography;

internal sealed class StreamDecryptor
{
    public static Stream DecryptStream(Stream stream)
    {
        var reader = new BinaryReader(stream);
        int payloadLength = reader.ReadUInt16();
        var payload = new byte[payloadLength];
        reader.Read(payload, 0, payloadLength);
        int payloadPadding = reader.ReadByte();
        var paddingBytes = new byte[payloadPadding];
        reader.Read(paddingBytes, 0, paddingBytes.Length);
        for (var i = 0; i < payloadLength; i++)
        {
            payload[i] = (byte)(payload[i] ^ paddingBytes[i % payloadPadding]);
        }

        byte flags;
        SymmetricAlgorithm algorithm;
        using (var payloadReader = new BinaryReader(new MemoryStream(payload, false)))
        {
            payloadReader.ReadString();
            flags = payloadReader.ReadByte();
            var algorithmCode = payloadReader.ReadByte();
            var peKeyType = payloadReader.ReadByte();
            var payloadKeyLength = payloadReader.ReadByte();
            var payloadKey = new byte[payloadKeyLength];

            payloadReader.Read(payloadKey, 0, payloadKeyLength);
            if (peKeyType < 64)
            {
                payloadReader.Read(payloadKey, 0, payloadKeyLength);
            }
            else
            {
                var peKey = System.Reflection.Assembly.GetExecutingAssembly().GetName().GetPublicKey();
                if (peKey == null)
                {
                    throw new InvalidOperationException();
                }

                Buffer.BlockCopy(peKey, peKeyType + 12, payloadKey, 0, payloadKeyLength);
            }

            algorithm = CreateAlgorithm(algorithmCode);
            algorithm.IV = paddingBytes;
            algorithm.Key = payloadKey;
        }

        var memoryStream = new MemoryStream();
        if ((flags & 2) != 0)
        {
            using (var cryptoStream = new CryptoStream(reader.BaseStream, algorithm.CreateDecryptor(), CryptoStreamMode.Read))
            {
                CopyStream(cryptoStream, memoryStream);
            }

            if ((flags & 1) != 0)
            {
                memoryStream.Position = 0;
                MemoryStream source = memoryStream;
                memoryStream = new MemoryStream();
                StreamUtil.Decompress(source, memoryStream);
            }
        }
        else if (flags == 1)
        {
            StreamUtil.Decompress(reader.BaseStream, memoryStream);
        }
        else
        {
            CopyStream(reader.BaseStream, memoryStream);
        }

        memoryStream.Position = 0;

        return memoryStream;
    }

    public static SymmetricAlgorithm CreateAlgorithm(byte algorithmCode)
    {
        switch (algorithmCode)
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
                throw new NotSupportedException($"Not supported encryption code {algorithmCode}");
        }
    }

    public static void CopyStream(Stream source, Stream destination)
    {
        const int bufferSize = 4096;
        var buffer = new byte[bufferSize];
        for (;;)
        {
            var bytesRead = source.Read(buffer, 0, buffer.Length);
            if (bytesRead <= 0)
            {
                break;
            }

            destination.Write(buffer, 0, bytesRead);
        }
    }
}
