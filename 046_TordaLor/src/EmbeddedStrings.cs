/*
 * Serves strings by integer key from a table built on first use from an embedded resource. The
 * resource name comes from XOR-ing a short literal, and the stream passes through StreamDecryptor
 * before it is read as consecutive length-prefixed strings.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace TordaLor;

internal sealed class EmbeddedStrings
{
    private const int ResourceNameKey = -266370938;
    private const int CharacterMask = 154;

    public static string Get(int offset)
    {
        return StringTable.Instance.GetString(offset);
    }

    public static string DecodeResourceName(int key)
    {
        var chars = "Ô÷Éñ".ToCharArray();
        for (var i = chars.Length - 1; i >= 0; i--)
        {
            // Each character is XOR-ed with both the mask and the key. Indices are independent, so
            // the loop direction has no effect.
            chars[i] = (char) (chars[i] ^ CharacterMask ^ key);
        }

        return new string(chars);
    }

    private sealed class StringTable
    {
        private static readonly StringDecoder NameDecoder = DecodeResourceName;
        public static readonly StringTable Instance = new StringTable();

        private Dictionary<int, string> strings;

        private StringTable()
        {
            var stream = StreamDecryptor.Decrypt(Assembly.GetExecutingAssembly().GetManifestResourceStream(NameDecoder(ResourceNameKey)));
            var length = stream.Length;
            var reader = new BinaryReader(stream);
            strings = new Dictionary<int, string>();
            while (stream.Position < length)
            {
                // The key is the entry's start position plus 24, XOR 10547. An entry at position 0
                // is therefore stored under 24 ^ 10547 = 10539.
                strings.Add(((int) stream.Position + 24) ^ 10547, reader.ReadString());
            }
        }

        public string GetString(int offset)
        {
            // An offset that matches no entry's start throws KeyNotFoundException.
            return strings[offset];
        }
    }

    private delegate string StringDecoder(int key);
}
