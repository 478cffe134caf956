/*
 * Loads an embedded resource, decrypts it with StreamDecryptor, and reads its length-prefixed
 * strings into a dictionary keyed by a value derived from each string's offset. Get serves strings
 * from that table, which is built once on first use.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal sealed class ResourceText
{
    public static string Get(int key)
    {
        return StringCache.Instance.Lookup(key);
    }

    public static string XorDecode(int key)
    {
        var chars = new[]
        {
            '\x001b',
            ':',
            '\f',
            '\n'
        };
        // Each character is XORed with both 0x6F and the key, so the result depends on the
        // caller's key.
        for (var i = chars.Length - 1 - 0; i >= 0; i += -1)
            chars[i] = (char)(chars[i] ^ 0x6F ^ (uint)key);
        return new string(chars);
    }

    private sealed class StringCache
    {
        private static readonly StringResolver Resolver;

        public static readonly StringCache Instance;

        private readonly Dictionary<int, string> entries;

        static StringCache()
        {
            Resolver = XorDecode;

            Instance = new StringCache();
        }

        private StringCache()
        {
            // The resource name comes from Resolver(0), which is XorDecode with key 0.
            var resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(Resolver(0));
            var fileStream = StreamDecryptor.Decrypt(resourceStream);
            var num = fileStream.Length;
            entries = new Dictionary<int, string>();
            var binaryReader = new BinaryReader(fileStream);
            // Keys are (offset + 6) XOR 0x3890; a string starting at position 0 gets key 0x3896.
            // Offsets only increase, so keys never collide.
            while (fileStream.Position < num)
                entries.Add(
                    ((int)fileStream.Position + 6) ^ 0x3890,
                    binaryReader.ReadString());
        }

        public string Lookup(int key)
        {
            // A key not in the table throws KeyNotFoundException.
            return entries[key];
        }
    }

    private delegate string StringResolver(int key);
}
