/*
 * Maps integer keys to strings read from one decoded manifest resource, and loads the whole table
 * at once when StringTable is first used. Each key is derived from the byte offset where its
 * string starts, so callers pass offset-based keys, not sequential indices.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal sealed class StringResources
{
    public static string GetString(int index)
    {
        return StringTable.Instance.Lookup(index);
    }

    public static string DecodeString(int key)
    {
        var chars = "ÏíÕé".ToCharArray();
        for (var i = chars.Length - 1; i >= 0; i--)
        {
            chars[i] = (char)(chars[i] ^ 131 ^ key);
        }

        return new string(chars);
    }

    private delegate string DecodeFunc(int key);

    private sealed class StringTable
    {
        private static readonly DecodeFunc ResourceNameDecoder;
        public static readonly StringTable Instance;
        private readonly Dictionary<int, string> strings;

        static StringTable()
        {
            ResourceNameDecoder = new DecodeFunc(DecodeString);
            Instance = new StringTable();
        }

        private StringTable()
        {
            var stream = ResourceStreamDecoder.Decode(Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceNameDecoder(0)));
            var reader = new BinaryReader(stream);
            strings = new Dictionary<int, string>();
            var length = stream.Length;
            while (stream.Position < length)
            {
                // The key is computed from the position before ReadString advances the stream; for
                // example, a string at offset 0 gets key (0 + 39) ^ 33007 = 32968.
                strings.Add(((int)stream.Position + 39) ^ 33007, reader.ReadString());
            }
        }

        public string Lookup(int index)
        {
            // A key that matches no stored offset throws KeyNotFoundException.
            return strings[index];
        }
    }
}
