/*
 * Loads a table of strings from an embedded resource on first use and looks them up by integer
 * key. DecodeResourceName builds the resource name, StreamDecryptor unwraps the stream, and the
 * length-prefixed strings it holds are read into a dictionary.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal sealed class ResourceStringTable
{
    private delegate string ResourceNameDecoder(int key);

    private sealed class StringCache
    {
        private static readonly ResourceNameDecoder DecodeName = DecodeResourceName;

        /// <summary>
        /// The singleton is built on the first GetString call, so the resource is read once per
        /// process.
        /// </summary>
        public static readonly StringCache Instance = new();

        private Dictionary<int, string> strings;

        static StringCache()
        {
        }

        private StringCache()
        {
            Stream stream = StreamDecryptor.DecryptStream(Assembly.GetExecutingAssembly().GetManifestResourceStream(DecodeName(0)));
            long length = stream.Length;
            BinaryReader binaryReader = new BinaryReader(stream);
            strings = new Dictionary<int, string>();
            while (stream.Position < length)
            {
                // Each key is the string's starting stream offset plus 14, XORed with a constant,
                // and callers must pass that derived value.
                strings.Add(((int)stream.Position + 14) ^ 21883, binaryReader.ReadString());
            }
        }

        public string Get(int key)
        {
            // A key not in the table throws KeyNotFoundException.
            return strings[key];
        }
    }

    public static string GetString(int key)
    {
        return StringCache.Instance.Get(key);
    }

    public static string DecodeResourceName(int key)
    {
        char[] chars = "ÍØÁËÎ".ToCharArray();
        for (int index = chars.Length - 1; index >= 0; index--)
        {
            // Each character is XORed with both a constant and key, so different keys give
            // different names.
            chars[index] = (char)(chars[index] ^ 143 ^ key);
        }
        return new string(chars);
    }
}
