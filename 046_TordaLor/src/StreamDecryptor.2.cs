using System;
using System.IO;
using System.Security.Cryptography;

internal sealed class StreamDecryptor
{
    public static void CopyStream(Stream source, Stream destination)
    {
        const int bufferSize = 4096;
        var buffer = new byte[bufferSize];

        while (true)
        {
            var count = source.Read(buffer, 0, buffer.Length);
            if (count <= 0)
            {
                break;
            }

            destination.Write(buffer, 0, count);
        }
    }

    public static Stream DecryptStream(Stream stream)
    {
        var reader = new BinaryReader(stream);

        int signatureLength = reader.ReadUInt16();
        var encrpytedSignature = new byte[signatureLength];
        reader.Read(encrpytedSignature, 0, signatureLength);

        int maskLength = reader.ReadByte();
        var mask = new byte[maskLength];
        reader.Read(mask, 0, mask.Length);

        for (var index = 0; index < signatureLength; ++index)
        {
            encrpytedSignature[index] ^= mask[index % maskLength];
        }

        byte flags;
        SymmetricAlgorithm algorithm;
        using (var binaryReader = new BinaryReader(new MemoryStream(encrpytedSignature, false)))
        {
            binaryReader.ReadString();
            flags = binaryReader.ReadByte();
            var algorithmCode = binaryReader.ReadByte();
            var keyOffset = binaryReader.ReadByte();
            var arrayLength1 = binaryReader.ReadByte();
            var array1 = new byte[arrayLength1];
            binaryReader.Read(array1, 0, arrayLength1);
            if (keyOffset < 64)
            {
                binaryReader.Read(array1, 0, arrayLength1);
            }
            else
            {
                var publicKey = System.Reflection.Assembly.GetExecutingAssembly().GetName().GetPublicKey() ?? throw new InvalidOperationException();
                Buffer.BlockCopy(publicKey, keyOffset + 12, array1, 0, arrayLength1);
            }

            algorithm = CreateAlgorithm(algorithmCode);
            algorithm.IV = mask;
            algorithm.Key = array1;
        }

        var memoryStream = new MemoryStream();
        if ((flags & 2) != 0)
        {
            using (var cryptoStream = new CryptoStream(reader.BaseStream, algorithm.CreateDecryptor(), CryptoStreamMode.Read))
                CopyStream(cryptoStream, memoryStream);
            if ((flags & 1) == 0)
            {
                memoryStream.Position = 0L;
                var destination = new MemoryStream();
                StreamHelpers.Decompress(memoryStream, destination);
                memoryStream = destination;
            }
        }
        else
        {
            if (flags == 1)
                StreamHelpers.Decompress(reader.BaseStream, memoryStream);
            else
                CopyStream(reader.BaseStream, memoryStream);
        }

        memoryStream.Position = 0L;
        return memoryStream;
    }

    public static SymmetricAlgorithm CreateAlgorithm(byte code)
    {
        return code switch
        {
            1 => DES.Create()
            , 2 => Aes.Create()
            , 3 => TripleDES.Create()
            , 4 => Rijndael.Create()
            , 5 => RC2.Create()
            , 6 => new CustomSymmetricAlgorithm(),
            _ => throw new NotSupportedException(string.Format("Not supported encryption code {0}", (object)code))
        };
    }
}
