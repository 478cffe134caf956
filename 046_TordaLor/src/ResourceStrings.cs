/*
 * Reads a manifest resource through StreamDecryptor, stores its length-prefixed strings in a
 * dictionary keyed by each string's start offset, and answers lookups by that key; the nested
 * singleton builds the table once, on first use.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal sealed class ResourceStrings
{
    public static string GetString(int id)
    {
        return StringTable.Instance.Resolve(id);
    }

    public static string DecodeEntry(int id)
    {
        var chars = "2\n)/".ToCharArray();
        var len = chars.Length;
        while (--len >= 0)
        {
            // Each char is XORed with 102 and id, last to first; the table passes id 0 to get the
            // resource name.
            chars[len] = (char)(chars[len] ^ 102 ^ id);
        }

        return new string(chars);
    }

    private delegate string DecodeHandler(int id);

    private sealed class StringTable
    {
        private static readonly DecodeHandler decoder = DecodeEntry;

        public static readonly StringTable Instance = new StringTable();

        private Dictionary<int, string> entries;

        private StringTable()
        {
            Stream stream = StreamDecryptor.Decrypt(Assembly.GetExecutingAssembly().GetManifestResourceStream(decoder(0)));
            BinaryReader reader = new BinaryReader(stream);
            long length = stream.Length;

            entries = new Dictionary<int, string>();
            while (stream.Position < length)
            {
                // Position is taken before ReadString, and + binds before ^, so a string at offset
                // 0 gets key (0 + 6) ^ 6068 = 6066.
                entries.Add((int)stream.Position + 6 ^ 6068, reader.ReadString());
            }
        }

        public string Resolve(int id)
        {
            // An id with no entry throws KeyNotFoundException.
            return entries[id];
        }
    }
}
