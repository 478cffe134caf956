/*
 * Loads a table of strings from an embedded manifest resource the first time any string is
 * requested, then serves them by integer id. The resource name is produced by Decode through a
 * delegate, and each string's id is derived from the stream offset at which it starts.
 */
#pragma warning disable
using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal sealed class ResourceStrings
{
    public static string Get(int id)
    {
        return ResourceStrings.StringCache.Instance.Lookup(id);
    }

    public static string Decode(int key)
    {
        char[] chars = ".\u001c0\0".ToCharArray();
        int index = chars.Length;
        while ((index -= 1) >= 0)
        {
            // Each character is XORed with 105 and with the key, so applying the same key a second
            // time restores the input.
            chars[index] = (char)(chars[index] ^ 105 ^ key);
        }

        return new string(chars);
    }

    private sealed class StringCache
    {
        static StringCache()
        {
            // Decoder must be assigned before Instance is built, because the constructor calls it
            // to name the resource.
            Decoder = new ResourceStrings.NameDecoder(ResourceStrings.Decode);
            Instance = new StringCache();
        }

        private StringCache()
        {
            Stream stream = kksidaseow.kxdalfhnxb(Assembly.GetExecutingAssembly().GetManifestResourceStream(Decoder(0)));
            long length = stream.Length;
            BinaryReader reader = new BinaryReader(stream);
            this.strings = new Dictionary<int, string>();
            while (stream.Position < length)
            {
                // The offset is read before ReadString advances the stream, so a string at offset
                // 0 gets id (0 + 22) ^ 34504 = 34526. Offsets only increase, so Add never sees a
                // repeated id.
                this.strings.Add(((int)stream.Position + 22) ^ 34504, reader.ReadString());
            }
        }

        public string Lookup(int id)
        {
            // An id that matches no string offset makes the dictionary indexer throw
            // KeyNotFoundException.
            return this.strings[id];
        }

        public static readonly ResourceStrings.StringCache Instance;

        private Dictionary<int, string> strings;

        private static readonly ResourceStrings.NameDecoder Decoder;
    }

    private delegate string NameDecoder(int key);
}
