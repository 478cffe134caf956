using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

internal sealed class PayloadDecryptor
{
    public static Stream DecryptPayload(Stream stream)
    {
        var binaryReader = new BinaryReader(stream);
        var num = binaryReader.ReadUInt16();
        var data = new byte[num];
        binaryReader.Read(data, 0, num);
        var magic = binaryReader.ReadByte();
        var buf = new byte[magic];
        binaryReader.Read(buf, 0, buf.Length);
        for (var i = 0; i < num; i++)
        {
            data[i] = (byte) (data[i] ^ buf[i % magic]);
        }

        byte type;
        SymmetricAlgorithm alg;
        using (var binaryReader2 = new BinaryReader(new MemoryStream(data, false)))
        {
            binaryReader2.ReadString();
            type = binaryReader2.ReadByte();
            var code = binaryReader2.ReadByte();
            var index = binaryReader2.ReadByte();
            var size = binaryReader2.ReadByte();
            var key = new byte[size];
            binaryReader2.Read(key, 0, size);
            if (index < 64)
            {
                binaryReader2.Read(key, 0, size);
            }
            else
            {
                var publicKey = Assembly.GetExecutingAssembly().GetName().GetPublicKey();
                if (publicKey == null)
                {
                    throw new InvalidOperationException();
                }

                Buffer.BlockCopy(publicKey, index + 12, key, 0, size);
            }

            alg = CreateAlgorithm(code);
            alg.IV = buf;
            alg.Key = key;
        }

        MemoryStream memoryStream = new MemoryStream();
        if ((type & 2) != 0)
        {
            using (var cryptoStream = new CryptoStream(binaryReader.BaseStream, alg.CreateDecryptor(), CryptoStreamMode.Read))
            {
                CopyStream(cryptoStream, memoryStream);
            }

            if ((type & 1) != 0)
            {
                memoryStream.Position = 0L;
                var s = new MemoryStream();
                ConstantLookup.CopyStreamInternal(memoryStream, s);
                memoryStream = s;
            }
        }
        else if (type == 1)
        {
            ConstantLookup.CopyStreamInternal(binaryReader.BaseStream, memoryStream);
        }
        else
        {
            CopyStream(binaryReader.BaseStream, memoryStream);
        }

        memoryStream.Position = 0L;
        return memoryStream;
    }

    public static SymmetricAlgorithm CreateAlgorithm(byte mode) => mode switch
    {
        1 => DES.Create(),
        2 => Aes.Create(),
        3 => TripleDES.Create(),
        4 => Rijndael.Create(),
        5 => RC2.Create(),
        6 => new CustomSymmetricAlgorithm(),
        _ => throw new NotSupportedException($"Not supported encryption code {mode}")
    };

    public static void CopyStream(Stream source, Stream target)
    {
        var buffer = new byte[4096];
        while (true)
        {
            var num = source.Read(buffer, 0, buffer.Length);
            if (num <= 0)
            {
                break;
            }

            target.Write(buffer, 0, num);
        }
    }
}
