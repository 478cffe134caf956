using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace TordaLor.Security;

internal sealed class AesKeyService
{
    public static Stream DecryptStream(Stream input)
    {
        var reader = new BinaryReader(input);

        var encryptedDataLength = reader.ReadUInt16();
        var encryptedData = new byte[encryptedDataLength];
        reader.Read(encryptedData, 0, encryptedDataLength);

        var xorFieldLength = reader.ReadByte();
        var xorField = new byte[xorFieldLength];
        reader.Read(xorField, 0, xorField.Length);

        for (var i = 0; i < encryptedDataLength; i++)
        {
            encryptedData[i] = (byte)(encryptedData[i] ^ xorField[i % xorFieldLength]);
        }

        const byte compressed = 1;
        const byte encrypted = 2;

        var anEncryptionField = default(byte);
        var algorithmCode = default(byte);
        var vectorOrKeyOffset = default(byte);
        var keyLength = default(byte);
        var fieldToken = default(byte[]);
        var cryptoBundle = default(SymmetricAlgorithm);

        using (var aesKeyStreamReader = new BinaryReader(new MemoryStream(encryptedData, false)))
        {
            aesKeyStreamReader.ReadString();
            anEncryptionField = aesKeyStreamReader.ReadByte();
            algorithmCode = aesKeyStreamReader.ReadByte();
            vectorOrKeyOffset = aesKeyStreamReader.ReadByte();

            keyLength = aesKeyStreamReader.ReadByte();
            fieldToken = new byte[keyLength];
            aesKeyStreamReader.Read(fieldToken, 0, keyLength);

            if (vectorOrKeyOffset < 64)
            {
                aesKeyStreamReader.Read(fieldToken, 0, keyLength);
            }
            else
            {
                var publicKey = Assembly.GetExecutingAssembly().GetName().GetPublicKey()
                    ?? throw new InvalidOperationException();
                Buffer.BlockCopy(publicKey, vectorOrKeyOffset + 12, fieldToken, 0, keyLength);
            }

            cryptoBundle = GetAlgorithm(algorithmCode);
            cryptoBundle.IV = xorField;
            cryptoBundle.Key = fieldToken;
        }

        var plainStream = new MemoryStream();
        if ((anEncryptionField & encrypted) != 0)
        {
            using (var cryptoDecryptor = new CryptoStream(reader.BaseStream, cryptoBundle.CreateDecryptor(), CryptoStreamMode.Read))
            {
                StreamCopy(cryptoDecryptor, plainStream);
            }

            if ((anEncryptionField & compressed) != 0)
            {
                plainStream.Position = 0;

                var finalOriginal = new MemoryStream();
                CompressionHelper.Decompress(plainStream, finalOriginal);
                plainStream = finalOriginal;
            }
        }
        else
        {
            if (anEncryptionField == 1)
            {
                CompressionHelper.Decompress(reader.BaseStream, plainStream);
            }
            else
            {
                StreamCopy(reader.BaseStream, plainStream);
            }
        }

        plainStream.Position = 0;
        return plainStream;
    }

    public static SymmetricAlgorithm GetAlgorithm(byte encryptorCode)
    {
        switch (encryptorCode)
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
                return new NativeSymmetricAlgorithm();
            default:
                throw new NotSupportedException($"Not supported encryption code {encryptorCode}");
        }
    }
        
    public static void StreamCopy(Stream sourceStream, Stream targetStream)
    {
        var buffer = new byte[4096];
        while (true)
        {
            var num = sourceStream.Read(buffer, 0, buffer.Length);
            if (num <= 0)
            {
                break;
            }

            targetStream.Write(buffer, 0, num);
        }
    }
}
