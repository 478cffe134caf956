/// <summary>
/// Reads a stream laid out as two flag bytes, a masked header and a body. The body is decrypted
/// and/or unpacked into a rewound MemoryStream.
/// </summary>
internal sealed class EncryptedPayloadReader
{
	public static System.IO.MemoryStream DecryptPayload(System.IO.Stream source)
	{
		System.IO.BinaryReader reader = new System.IO.BinaryReader(source);
		System.Security.Cryptography.Aes aes = System.Security.Cryptography.Aes.Create();
		bool isEncrypted = reader.ReadBoolean();
		bool isPacked = reader.ReadBoolean();
		// The header length is a 16-bit value, so the header is at most 65535 bytes.
		int headerLength = reader.ReadUInt16();
		byte[] header = new byte[headerLength];
		reader.Read(header, 0, headerLength);
		// The 4-byte mask follows the header and is XORed over it cyclically. Header byte 5 uses
		// mask[1].
		byte[] mask = new byte[4];
		reader.Read(mask, 0, 4);
		for (int i = 0; i < headerLength; i++)
		{
			header[i] ^= mask[i % 4];
		}

		// The header order must stay fixed: a string, a bool, then a length-prefixed IV and a
		// length-prefixed key. The first two fields are read only to move past them.
		System.IO.BinaryReader headerReader = new System.IO.BinaryReader(new System.IO.MemoryStream(header, false));
		_ = headerReader.ReadString();
		_ = headerReader.ReadBoolean();
		int ivLength = headerReader.ReadByte();
		byte[] iv = new byte[ivLength];
		headerReader.Read(iv, 0, ivLength);
		aes.IV = iv;
		int keyLength = headerReader.ReadByte();
		byte[] key = new byte[keyLength];
		headerReader.Read(key, 0, keyLength);
		aes.Key = key;

		// Whatever the flags, decryption happens before unpacking and the result is always in
		// memory.
		System.IO.MemoryStream output = new System.IO.MemoryStream();
		if (isEncrypted)
		{
			using (System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(source, aes.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Read))
			{
				if (isPacked)
				{
					CopyStream(cryptoStream, output);
				}
				else
				{
					CopyStream(cryptoStream, output);
				}
			}
		}
		else if (isPacked)
		{
			CopyStream(source, output);
		}
		else
		{
			CopyStream(source, output);
		}
		// Rewound so callers read from the start.
		output.Position = 0L;
		return output;
	}

	/// <summary>
	/// Copies until Read returns 0, in chunks of at most 4096 bytes.
	/// </summary>
	private static void CopyStream(System.IO.Stream source, System.IO.Stream destination)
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
}
