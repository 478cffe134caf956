/*
 * Returns strings by integer key from a table loaded once, when the nested loader is first used,
 * from a manifest resource of the running assembly whose name comes from DecodeXorString with key
 * 0.
 */
using System.IO;
using System.Reflection;

internal sealed class StringTable
{
    public static string GetString(int offset)
    {
        return StringResourceLoader.Instance.Lookup(offset);
    }

    public static string DecodeXorString(int key)
    {
        var chars = "\n\x000e66\"".ToCharArray();
        // Walks the array from its end to index 0, XORing each character with a fixed value and
        // the key.
        for (var index = chars.Length; index-- != 0;)
            chars[index] = (char)(chars[index] ^ 103 ^ key);

        return new(chars);
    }

    private delegate string StringDecoder(int key);

    private sealed class StringResourceLoader
    {
        private static readonly StringDecoder Decoder;
        public static readonly StringResourceLoader Instance;
        private Dictionary<int, string> strings;

        static StringResourceLoader()
        {
            Decoder = DecodeXorString;
            Instance = new StringResourceLoader();
        }

        private StringResourceLoader()
        {
            var stream = ihrxtxsvwy.iuyyaophmi(Assembly.GetExecutingAssembly()
                .GetManifestResourceStream(Decoder(0)));
            var length = (long)stream.Length;
            var reader = new BinaryReader(stream);
            strings = new Dictionary<int, string>();
            while (stream.Position < length)
                strings.Add(((int)stream.Position + 21) ^ -614451458,
                    reader.ReadString());
        }

        public string Lookup(int offset)
        {
            // Any offset not produced while loading throws KeyNotFoundException.
            return strings[offset];
        }
    }
}
