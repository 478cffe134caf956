using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

internal sealed class PayloadDecoder
{
    public static Stream DecodePayload(Stream input)
    {
        var reader = new BinaryReader(input);
        var headerLength = reader.ReadUInt16();
        var header = new byte[headerLength];

        reader.Read(header, 0, headerLength);
        var ivLength = reader.ReadByte();
        var iv = new byte[ivLength];

        reader.Read(iv, 0, iv.Length);

        for (var i = 0; i < headerLength; i++)
        {
            header[i] = (byte)(header[i] ^ iv[i % ivLength]);
        }

        var flags = 0x0;
        SymmetricAlgorithm algorithm = null;

        using (var headerReader = new BinaryReader(new MemoryStream(header, false)))
        {
            headerReader.ReadString();
            flags = headerReader.ReadByte();

            var algorithmCode = headerReader.ReadByte();
            var keyOffset = headerReader.ReadByte();
            var keyLength = headerReader.ReadByte();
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

        Stream output = new MemoryStream();

        if ((flags & 0x2) != 0)
        {
            using (var cryptoStream = new CryptoStream(reader.BaseStream, algorithm.CreateDecryptor(), CryptoStreamMode.Read))
            {
                CopyStream(cryptoStream, output);
            }

            if ((flags & 0x1) != 0)
            {
                output.Position = 0;

                var decompressed = new MemoryStream();

                StreamCompression.tclvbbeevg(output, decompressed);
                output = decompressed;
            }
        }
        else
        {
            if (flags == 0x1)
            {
                StreamCompression.tclvbbeevg(reader.BaseStream, output);
            }
            else
            {
                CopyStream(reader.BaseStream, output);
            }
        }

        output.Position = 0;

        return output;
    }

    public static SymmetricAlgorithm CreateAlgorithm(byte code)
    {
        switch (code)
        {
            case 0x01:
                return DES.Create();
            case 0x02:
                return Aes.Create();
            case 0x03:
                return TripleDES.Create();
            case 0x04:
                return Rijndael.Create();
            case 0x05:
                return RC2.Create();
            case 0x06:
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
                break;
            }

            destination.Write(buffer, 0, read);
        }
    }
}

internal sealed class VersionStrings
{
    internal const string PrimaryVersion = "6.5.1.0";
    internal const string SecondaryVersion = "3.4.0.0";
}

internal struct LowHigh
{
    public int Low;
    public int High;
}
