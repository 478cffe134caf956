/*
 * Serves strings from an embedded resource by integer key: the first GetString call builds a
 * dictionary once, and later calls are plain lookups that throw KeyNotFoundException for unknown
 * keys.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;

namespace TordaLor.Native;

internal sealed class ResourceStrings
{
    private delegate string KeyDecoder(int index);

    private sealed class StringTable
    {
        private static readonly KeyDecoder Decoder;
        public static readonly StringTable Instance;
        private readonly Dictionary<int, string> strings;

        /// <summary>
        /// Decoder must be set before Instance, because the StringTable constructor calls
        /// Decoder(0); reversing these would throw a NullReferenceException inside the type
        /// initializer.
        /// </summary>
        static StringTable()
        {
            Decoder = new KeyDecoder(DecodeKey);
            Instance = new StringTable();
        }

        private StringTable()
        {
            Stream stream = StreamDecryptor.DecryptStream(Assembly.GetExecutingAssembly().GetManifestResourceStream(Decoder(0)));
            long length = stream.Length;
            BinaryReader reader = new BinaryReader(stream);
            strings = new Dictionary<int, string>();
            while (stream.Position < length)
            {
                // Each key is the string's start offset XOR 29117, so the string at offset 0 gets
                // key 29117; offsets only rise, so keys never collide.
                strings.Add((int) stream.Position ^ 29117, reader.ReadString());
            }
        }

        public string GetString(int index)
        {
            return strings[index];
        }
    }

    public static string GetString(int index) => StringTable.Instance.GetString(index);

    public static string DecodeKey(int key)
    {
        char[] a = "ÝûûÐÜ".ToCharArray();
        for (int i = a.Length - 1; i >= 0; i--)
        {
            a[i] = (char)(a[i] ^ 153 ^ key);
        }

        return new string(a);
    }
}
