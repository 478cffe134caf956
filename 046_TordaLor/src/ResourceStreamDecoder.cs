using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

#nullable enable

internal sealed class ResourceStreamDecoder
{
    public static Stream ReadEncryptedStream(Stream message)
    {
				var reader = new BinaryReader(message);
				var publicKeyToken = reader.ReadUInt16();
				var  publicKeyTokenP    = new byte[publicKeyToken];
				reader.Read(publicKeyTokenP, 0, publicKeyToken);
				byte publicKey          = reader.ReadByte();
				var  iv          = new byte[publicKey];
				reader.Read(iv, 0, iv.Length);
				for (var i = 0; i < publicKeyToken; i++)
				{
								publicKeyTokenP[i] = (byte) (publicKeyTokenP[i] ^ iv[i % publicKey]);
				}

				byte  flags = 0;
				SymmetricAlgorithm? selector        = null;
				var headerReader            = new BinaryReader(new MemoryStream(publicKeyTokenP, false));
				try
				{
								headerReader.ReadString();
								flags = headerReader.ReadByte();
								{
												byte encryptionType = headerReader.ReadByte();
												byte  keyIndex  = headerReader.ReadByte();
												var iv2      = headerReader.ReadByte();
												var       key        = new byte[iv2];
												headerReader.Read(key, 0, iv2);
												if (keyIndex < 64)
												{
																headerReader.Read(key, 0, iv2);
												}
												else
												{
																var publicKey2 = Assembly.GetExecutingAssembly().GetName().GetPublicKey();
																if (publicKey2 == null)
																{
																				throw new InvalidOperationException();
																}

																Buffer.BlockCopy(publicKey2, keyIndex + 12, key, 0, iv2);
												}

												selector = CreateAlgorithm(encryptionType);
												selector.IV  = iv;
												selector.Key = key;
								}
				}
				finally
				{
								headerReader.Dispose();
				}

				var stream = new MemoryStream();
				if ((flags & 2) != 0)
				{
								using (var cryptoStream = new CryptoStream(reader.BaseStream, selector!.CreateDecryptor(), CryptoStreamMode.Read))
								{
												CopyStream(cryptoStream, stream);
								}

								if ((flags & 1) != 0)
								{
												stream.Position = 0L;
												var unpacked = new MemoryStream();
												PayloadTransforms.Transform(stream, unpacked);
												stream = unpacked;
								}
				}
				else if (flags == 1)
				{
								PayloadTransforms.Transform(reader.BaseStream, stream);
				}
				else
				{
								CopyStream(reader.BaseStream, stream);
				}

				stream.Position = 0L;
				return stream;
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
            throw new NotSupportedException($"Not supported encryption code {code}");
        }
    }

    public static void CopyStream(Stream source, Stream destination)
    {
				var num = new byte[4096];
				while (true)
				{
								var num2 = source.Read(num, 0, num.Length);
								if (num2 <= 0)
								{
												break;
								}

								destination.Write(num, 0, num2);
				}
    }
}
