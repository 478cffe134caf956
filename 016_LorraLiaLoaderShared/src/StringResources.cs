using System.IO;
using System.Resources;
using System.Reflection;
using System.Collections.Generic;

/// <summary>
/// Strings come from an embedded resource, read once on first use and kept for the process
/// lifetime.
/// </summary>
internal sealed class StringResources
{
	private delegate string CharDecoder(int key);

	private sealed class StringTable
	{
		private static readonly CharDecoder decoder;

		public static readonly StringTable Instance;

		private Dictionary<int, string> strings;

		static StringTable()
		{
			decoder = DecodeChars;
			Instance = new StringTable();
		}

		private StringTable()
		{
			MemoryStream resourceStream = AesStreamDecryptor.DecryptStream(typeof(StringTable).GetTypeInfo().Assembly.GetManifestResourceStream(decoder(0)));
			BinaryReader binaryReader = new BinaryReader(resourceStream);
			strings = new Dictionary<int, string>();
			long length = resourceStream.Length;
			while (resourceStream.Position < length)
			{
				// Each key is the entry's byte offset plus 88, XORed with 17064, so the offset-0
				// entry is stored under 17152.
				strings.Add(((int)resourceStream.Position + 88) ^ 17064, binaryReader.ReadString());
			}
		}

		/// <summary>
		/// Throws KeyNotFoundException for a key that does not match an entry offset.
		/// </summary>
		public string Lookup(int key)
		{
			return strings[key];
		}
	}

	internal static int MapIndex(int value)
	{
		switch (value)
		{
		case 34:
			return -14;
		case 37:
			return -3;
		case 42:
			return -9;
		case 49:
			return -13;
		case 54:
			return -23;
		case 56:
			return -7;
		case 57:
			return -60;
		case 58:
			return -21;
		case 59:
			return -24;
		default:
			return -1;
		}
	}

	public static string GetString(int key)
	{
		return StringTable.Instance.Lookup(key);
	}

	public static string DecodeChars(int key)
	{
		char[] array = "84\t<".ToCharArray();
		int num = array.Length;
		while (--num >= 0)
		{
			// XOR is its own inverse, so the same key turns the stored text back into characters.
			array[num] = (char)(array[num] ^ 0x6C ^ key);
		}
		return new string(array);
	}
}
