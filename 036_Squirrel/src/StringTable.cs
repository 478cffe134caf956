/*
 * Maps integer keys to strings read from an embedded resource whose name comes from
 * DecodeResourceName(0). On first use, the singleton reads every length-prefixed string and keys
 * each one by its start offset.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal sealed class StringTable
{
    private sealed class StringResource
    {
        private static readonly StringDecoder decoder;
        public static readonly StringResource Instance;

        private Dictionary<int, string> strings;

        static StringResource()
        {
            decoder = StringTable.DecodeResourceName;
            Instance = new StringResource();
        }

        private StringResource()
        {
            Stream stream = StreamAdapter.fkfteupety(Assembly.GetExecutingAssembly().GetManifestResourceStream(decoder(0)));
            BinaryReader binaryReader = new BinaryReader(stream);
            strings = new Dictionary<int, string>();
            long length = stream.Length;
            while (stream.Position < length)
            {
                // The key is (offset + 97) ^ 11975. For example, a string starting at offset 0
                // gets key 97 ^ 11975 = 11942.
                strings.Add(((int)stream.Position + 97) ^ 11975, binaryReader.ReadString());
            }
        }

        public string GetString(int key)
        {
            // An unknown key throws KeyNotFoundException.
            return strings[key];
        }
    }

    private delegate string StringDecoder(int key);

    public static string GetString(int key)
    {
        return StringResource.Instance.GetString(key);
    }

    public static string DecodeResourceName(int key)
    {
        char[] array = "ôÔÄñ".ToCharArray();
        for (int i = array.Length - 1; i >= 0; i--)
        {
            // Each character is XORed with both 156 and key, so a different key produces a
            // different resource name.
            array[i] = (char)(array[i] ^ 156 ^ key);
        }

        return new string(array);
    }
}
