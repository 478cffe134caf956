using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

internal sealed class StreamDecryptor
{
    public static Stream DecryptStream(Stream source)
    {
        ushort headerLength;
        byte[] header;
        int ivLength;
        byte[] iv = null;
        BinaryReader reader = new BinaryReader(source);
        {
            headerLength = reader.ReadUInt16();
            header = new byte[headerLength];
            reader.Read(header, 0, headerLength);
            ivLength = reader.ReadByte();
            iv = new byte[ivLength];
            reader.Read(iv, 0, iv.Length);
            // XOR encryption revert
            for (int i = 0; i < headerLength; i++)
            {
                header[i] = (byte)(header[i] ^ iv[i % ivLength]);
            }
        }
        byte flags = 0;
        SymmetricAlgorithm algorithm = null;
        using (BinaryReader headerReader = new BinaryReader(new MemoryStream(header, false)))
        {
            headerReader.ReadString();
            flags = headerReader.ReadByte();
            byte algorithmCode = headerReader.ReadByte();
            byte keySource = headerReader.ReadByte();
            int keyLength = headerReader.ReadByte();
            byte[] key = new byte[keyLength];
            headerReader.Read(key, 0, keyLength);
            if (keySource < 64)
            {
                headerReader.Read(key, 0, keyLength);
            }
            else
            {
                byte[] publicKey = Assembly.GetExecutingAssembly().GetName().GetPublicKey();
                if (publicKey == null)
                    throw new InvalidOperationException();
                Buffer.BlockCopy(publicKey, keySource + 12, key, 0, keyLength);
            }
            algorithm = CreateAlgorithm(algorithmCode);
            algorithm.IV = iv;
            algorithm.Key = key;
        }
        MemoryStream output = new MemoryStream();
        if ((flags & 2) != 0)
        {
            using (CryptoStream cryptoStream = new CryptoStream(reader.BaseStream, algorithm.CreateDecryptor(), CryptoStreamMode.Read))
            {
                CopyStream(cryptoStream, output);
            }
            if ((flags & 1) != 0)
            {
                output.Position = 0;
                MemoryStream decompressed = new MemoryStream();
                SharedHelpers.Decompress(output, decompressed);
                output = decompressed;
            }
        }
        else if (flags == 1)
        {
            SharedHelpers.Decompress(reader.BaseStream, output);
        }
        else
        {
            CopyStream(reader.BaseStream, output);
        }
        output.Position = 0;
        return output;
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
                return new XorSymmetricAlgorithm();
            default:
                throw new System.NotSupportedException(string.Format("Not supported encryption code {0}", code));
        }
    }
    public static void CopyStream(Stream source, Stream destination)
    {
        byte[] array = new byte[4096];
        while (true)
        {
            int num = source.Read(array, 0, array.Length);
            if (num <= 0)
            {
                break;
            }
            destination.Write(array, 0, num);
        }
    }
}
