using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

internal sealed class EncryptedStreamReader
{
    public static Stream DecryptStream(Stream input)
    {
        var reader = new BinaryReader(input);

        // this is total length of the header block
        var len = reader.ReadUInt16();
        var header = new byte[len];
        reader.Read(header, 0, len);

        var totalLength = reader.ReadByte();
        var xorKey = new byte[totalLength];
        reader.Read(xorKey, 0, xorKey.Length);

        for (var i = 0; i < len; i++)
        {
            header[i] = (byte)(header[i] ^ xorKey[i % totalLength]);
        }

        byte encryptionMethod = 0;
        SymmetricAlgorithm algorithm = null;
        using (var decryptorStream = new BinaryReader(new MemoryStream(header, false)))
        {
            decryptorStream.ReadString();
            encryptionMethod = decryptorStream.ReadByte();
            var algorithmCode = decryptorStream.ReadByte();
            var keyOffset = decryptorStream.ReadByte();
            var encryptionKeyLength = decryptorStream.ReadByte();
            var encryptionKey = new byte[encryptionKeyLength];
            decryptorStream.Read(encryptionKey, 0, encryptionKeyLength);
            if (keyOffset < 64)
            {
                decryptorStream.Read(encryptionKey, 0, encryptionKeyLength);
            }
            else
            {
                var publicKey = Assembly.GetExecutingAssembly().GetName().GetPublicKey();
                if (publicKey is null)
                {
                    throw new InvalidOperationException();
                }
                Buffer.BlockCopy(publicKey, keyOffset + 12, encryptionKey, 0, encryptionKeyLength);
            }
            algorithm = CreateAlgorithm(algorithmCode);
            algorithm.IV = xorKey;
            algorithm.Key = encryptionKey;
        }

        var targetStream = new MemoryStream();
        if ((encryptionMethod & 2) != 0)
        {
            using (var decryptor = new CryptoStream(reader.BaseStream, algorithm.CreateDecryptor(), CryptoStreamMode.Read))
            {
                CopyStream(decryptor, targetStream);
            }

            if ((encryptionMethod & 1) != 0)
            {
                targetStream.Position = 0;
                var decompressedStream = new MemoryStream();
                StreamHelpers.gvolqqivmd(targetStream, decompressedStream);
                targetStream = decompressedStream;
            }
        }
        else if (encryptionMethod == 1)
        {
            StreamHelpers.gvolqqivmd(reader.BaseStream, targetStream);
        }
        else
        {
            CopyStream(reader.BaseStream, targetStream);
        }

        targetStream.Position = 0;
        return targetStream;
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
                return new CustomSymmetricAlgorithm();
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
