using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;


internal struct IntPair
{
	public int First;

	public int Second;
}
internal sealed class ResourceStreamDecoder
{
	
	public static System.IO.Stream Decode(System.IO.Stream input)
	{
		BinaryReader reader = new BinaryReader(input);
		int num = reader.ReadUInt16();
		byte[] array = new byte[num];
		reader.Read(array, 0, num);
		int num2 = reader.ReadByte();
		byte[] array2 = new byte[num2];
		reader.Read(array2, 0, array2.Length);
		for (int i = 0; i < num; i++)
		{
			array[i] ^= array2[i % num2];
		}
		byte flags = 0;
		SymmetricAlgorithm symmetricAlgorithm = null;
		using (BinaryReader binaryReader = new BinaryReader(new MemoryStream(array, false)))
		{
			binaryReader.ReadString();
			flags = binaryReader.ReadByte();
			byte algorithmCode = binaryReader.ReadByte();
			byte b = binaryReader.ReadByte();
			int count = binaryReader.ReadByte();
			byte[] iV = new byte[count];
			binaryReader.Read(iV, 0, count);
			if (b < 64)
			{
				binaryReader.Read(iV, 0, count);
			}
			else
			{
				byte[] publicKey = Assembly.GetExecutingAssembly().GetName().GetPublicKey();
				if (publicKey == null)
				{
					throw new System.InvalidOperationException();
				}
				Buffer.BlockCopy(publicKey, b + 12, iV, 0, count);
			}
			symmetricAlgorithm = CreateAlgorithm(algorithmCode);
			symmetricAlgorithm.IV = array2;
			symmetricAlgorithm.Key = iV;
		}
		MemoryStream memoryStream = new MemoryStream();
		if ((flags & 2) != 0)
		{
			using (CryptoStream source = new CryptoStream(reader.BaseStream, symmetricAlgorithm.CreateDecryptor(), CryptoStreamMode.Read))
			{
				CopyStream(source, memoryStream);
			}
			if ((flags & 1) != 0)
			{
				memoryStream.Position = 0L;
				MemoryStream stream = new MemoryStream();
				alkbiaoovu.cyhwirytlt(memoryStream, stream);
				memoryStream = stream;
			}
		}
		else if (flags == 1)
		{
			alkbiaoovu.cyhwirytlt(reader.BaseStream, memoryStream);
		}
		else
		{
			CopyStream(reader.BaseStream, memoryStream);
		}
		memoryStream.Position = 0L;
		return memoryStream;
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
			return new alkbiaoovv();
		default:
			throw new System.NotSupportedException($"Not supported encryption code {code}");
		}
	}

	
	public static void CopyStream(System.IO.Stream source, System.IO.Stream destination)
	{
		byte[] array = new byte[4096];
		int count;
		while ((count = source.Read(array, 0, array.Length)) > 0)
		{
			destination.Write(array, 0, count);
		}
	}
}
