/*
 * Serves strings by integer id from a table built once, on first use, from a manifest resource.
 * The table opens the resource named by transform(0), passes it through StreamDecryptor and reads
 * length-prefixed strings to the end, keying each by its start position mixed with constants.
 */
#pragma warning disable 8618

using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal sealed class StringResources
{
    public static string GetString(int id)
    {
        return StringTable.Instance.Lookup(id);
    }

    private delegate string StringTransform(int key);

    public static string TransformString(int key)
    {
        var chars = "".ToCharArray();
        for (var i = chars.Length; --i >= 0;)
            chars[i] = (char)(chars[i] ^ 127 ^ key);

        return new string(chars);
    }

    private sealed class StringTable
    {
        /// <summary>
        /// Static initializers run in textual order, so transform is set before Instance's
        /// constructor calls it; swapping these lines would leave it null.
        /// </summary>
        private static readonly StringTransform transform = StringResources.TransformString;
        public static readonly StringTable Instance = new StringTable();
        private Dictionary<int, string> strings;

        private StringTable()
        {
            var stream = StreamDecryptor.DecryptStream(Assembly.GetExecutingAssembly().GetManifestResourceStream(transform(0)));
            var reader = new BinaryReader(stream);
            var length = stream.Length;
            // Each key is (start position + 48) ^ 15182, so a string at position 0 gets key 15230.
            strings = new Dictionary<int, string>();
            while (stream.Position < length) strings.Add(((int)stream.Position + 48) ^ 15182, reader.ReadString());
        }

        public string Lookup(int id)
        {
            // An id with no entry makes the indexer throw KeyNotFoundException.
            return strings[id];
        }
    }
}
