/*
 * Serves strings from an embedded resource by integer id, loading the whole table on the first
 * GetString call. Each string's id comes from its byte offset in the wrapped stream as (offset +
 * 99) XOR 25928. For example, a string at offset 0 gets id 99 ^ 25928 = 25899.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

sealed class StringResources
{
    /// <summary>
    /// An id not in the table throws KeyNotFoundException.
    /// </summary>
    public static string GetString(int id)
    {
        return StringResources.StringTable.Instance.Lookup(id);
    }

    /// <summary>
    /// Each character of the literal is XORed with 149 and with key. StringTable calls this with
    /// key 0.
    /// </summary>
    public static string DecodeChars(int key)
    {
        var chars = "\u00d7\u00c7\u00f8\u00c0\u00fd".ToCharArray();
        for (var index = chars.Length - 1; index >= 0; index--)
        {
            chars[index] = (char)(chars[index] ^ 149 ^ key);
        }
        return new string(chars);
    }

    private sealed class StringTable
    {
        private static readonly StringResources.CharDecoder resourceNameDecoder;
        public static readonly StringTable Instance;
        private readonly Dictionary<int, string> strings;

        static StringTable()
        {
            // The decoder is assigned first because the constructor of Instance invokes it.
            resourceNameDecoder = StringResources.DecodeChars;
            Instance = new StringTable();
        }

        private StringTable()
        {
            var stream = ynsljlbvsg.xtxpsbuknf(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceNameDecoder.Invoke(0)));
            strings = new Dictionary<int, string>();
            var reader = new BinaryReader(stream);
            var length = stream.Length;
            // Reading stops when the position reaches Length, so the wrapped stream must support
            // Length and Position.
            while (stream.Position < length)
            {
                // Offsets strictly increase, and XOR with a fixed value maps distinct inputs to
                // distinct outputs, so Add never sees a duplicate id.
                strings.Add(((int)stream.Position + 99) ^ 25928, reader.ReadString());
            }
        }

        public string Lookup(int id)
        {
            return strings[id];
        }
    }

    private delegate string CharDecoder(int key);
}
