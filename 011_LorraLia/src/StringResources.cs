/*
 * Maps integer ids to strings that are read once from an embedded resource. On the first Get, the
 * nested Table reads strings until the end of the stream and keys each one by its byte offset.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal sealed class StringResources
{
	private delegate string StringDecoder(int key);

	private sealed class Table
	{
		private static readonly StringDecoder decoder;

		public static readonly Table Instance;

		private Dictionary<int, string> strings;

		static Table()
		{
			decoder = Decode;
			Instance = new Table();
		}

		private Table()
		{
			Stream stream = fwbagvppji.drbctkturb(Assembly.GetExecutingAssembly().GetManifestResourceStream(decoder(0)));
			long length = stream.Length;
			BinaryReader reader = new BinaryReader(stream);
			strings = new Dictionary<int, string>();
			while (stream.Position < length)
			{
				// A string at offset 0 gets key (0 + 3) ^ 16263 = 16260. Offsets are distinct, so
				// Add never sees a duplicate key.
				strings.Add(((int)stream.Position + 3) ^ 16263, reader.ReadString());
			}
		}

		public string GetString(int id)
		{
			// An unknown id throws KeyNotFoundException.
			return strings[id];
		}
	}

	public static string Get(int id)
	{
		return Table.Instance.GetString(id);
	}

	public static string Decode(int key)
	{
		char[] chars = "".ToCharArray();
		for (int i = chars.Length - 1; i >= 0; i--)
		{
			// Each character is XORed with 94 and with key, walking from the last character to the
			// first.
			chars[i] = (char)(chars[i] ^ 94 ^ key);
		}
		return new string(chars);
	}
}
