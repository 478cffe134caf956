using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

internal sealed class PayloadDecryptor
{
	/// <summary>
	/// Reads the masked header of the stream, then decrypts and/or decompresses the remaining data into memory.
	/// </summary>
	public static Stream DecodeStream(Stream source)
	{
		BinaryReader binaryReader = new BinaryReader(source);
		int headerLength = binaryReader.ReadUInt16();
		byte[] header = new byte[headerLength];
		binaryReader.Read(header, 0, headerLength);
		int ivLength = binaryReader.ReadByte();
		byte[] iv = new byte[ivLength];
		binaryReader.Read(iv, 0, iv.Length);
		for (int i = 0; i < headerLength; i++)
		{
			header[i] = (byte)(header[i] ^ iv[i % ivLength]);
		}

		byte flags = 0;
		SymmetricAlgorithm symmetricAlgorithm = null;
		using (BinaryReader input = new BinaryReader(new MemoryStream(header, false)))
		{
			input.ReadString();
			flags = input.ReadByte();
			byte algorithmCode = input.ReadByte();
			byte code = input.ReadByte();
			int count = input.ReadByte();
			byte[] key = new byte[count];
			input.Read(key, 0, count);
			if (code < 64)
			{
				input.Read(key, 0, count);
			}
			else
			{
				byte[] publicKey = Assembly.GetExecutingAssembly().GetName().GetPublicKey();
				if (publicKey == null)
				{
					throw new InvalidOperationException();
				}
				Buffer.BlockCopy(publicKey, code + 12, key, 0, count);
			}
			symmetricAlgorithm = CreateSymmetricAlgorithm(algorithmCode);
			symmetricAlgorithm.IV = iv;
			symmetricAlgorithm.Key = key;
		}

		var memoryStream = new MemoryStream();
		if ((flags & 2) != 0)
		{
			CryptoStream cryptoStream = new CryptoStream(binaryReader.BaseStream, symmetricAlgorithm.CreateDecryptor(), CryptoStreamMode.Read);
			try
			{
				CopyStream(cryptoStream, memoryStream);
			}
			finally
			{
				cryptoStream?.Dispose();
			}
			if ((flags & 1) != 0)
			{
				memoryStream.Position = 0L;
				var decompressed = new MemoryStream();
				SharedHelpers.Decompress(memoryStream, decompressed);
				memoryStream = decompressed;
			}
		}
		else if (flags == 1)
		{
			SharedHelpers.Decompress(binaryReader.BaseStream, memoryStream);
		}
		else
		{
			CopyStream(binaryReader.BaseStream, memoryStream);
		}
		memoryStream.Position = 0L;
		return memoryStream;
	}

	/// <summary>
	/// gets a SymmetricAlgorithm by the encyption code  passed in embedded resource stream.
	/// </summary>
	public static SymmetricAlgorithm CreateSymmetricAlgorithm(byte code)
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
			// The custom cipher of the hidden-resource chain is not rebuilt.
			throw new NotSupportedException("Custom encryption is not supported");
		default:
			throw new NotSupportedException(string.Format("Not supported encryption code {0}", code));
		}
	}

	/// <summary>
	/// Copies a Source Stream into a Destination Stream.
	/// </summary>
	public static void CopyStream(Stream source, Stream destination)
	{
		byte[] buffer = new byte[4096];
		while (true)
		{
			int read = source.Read(buffer, 0, buffer.Length);
			if (read > 0)
			{
				destination.Write(buffer, 0, read);
				continue;
			}
			break;
		}
	}

	static PayloadDecryptor()
	{
	}
}
