/*
 * Reads a table of strings once from an embedded resource and returns them by integer key. The
 * resource name comes from XorDecode, the stream is passed through ysopsypkuq.swefippkcx, and each
 * entry's key is derived from its byte offset in that stream.
 */
using System.Collections.Generic;
using System.IO;

internal sealed class ResourceStrings
{
	public static string GetString(int id)
	{
		return LoadedStrings.Instance.Lookup(id);
	}

	public static string XorDecode(int id)
	{
		char[] array = "\u00ce\u00c5\u00d0\u00cd\u00f9".ToCharArray();
		int num = array.Length;
		while ((num -= 1) >= 0)
		{
			// Each character is XORed with both 137 and id, walking from the last index down to
			// zero.
			array[num] = (char)(array[num] ^ 137 ^ id);
		}
		return new string(array);
	}

	private sealed class LoadedStrings
	{
		private static readonly StringDecoder decoder;

		public static readonly LoadedStrings Instance;

		private Dictionary<int, string> strings;

		static LoadedStrings()
		{
			// Assigned before Instance because the private constructor calls decoder.
			decoder = ResourceStrings.XorDecode;
			Instance = new LoadedStrings();
		}

		private LoadedStrings()
		{
			Stream stream = ysopsypkuq.swefippkcx(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(decoder(unchecked((974940845 ^ -271416710) + 707860265))));
			strings = new Dictionary<int, string>();
			BinaryReader binaryReader = new BinaryReader(stream);
			long length = stream.Length;
			while (stream.Position < length)
			{
				// Addition binds tighter than XOR, so the key is (offset + 21) ^ 23476, and offset
				// 0 gives 23457. Offsets only grow, so keys never repeat.
				strings.Add((int)stream.Position + 21 ^ 23476, binaryReader.ReadString());
			}
		}

		public string Lookup(int id)
		{
			// An id absent from the table throws KeyNotFoundException.
			return strings[id];
		}
	}

	private delegate string StringDecoder(int id);
}
