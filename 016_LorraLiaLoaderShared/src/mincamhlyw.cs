using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal sealed class mincamhlyw
{
    /// <summary>
    /// Holds the strings read from the embedded resource, keyed by their transformed stream offset.
    /// </summary>
    private sealed class StringTable
    {
        private static readonly ResourceNameDecoder resourceNameDecoder;

        public static readonly StringTable Instance;

        private Dictionary<int, string> strings;

        static StringTable()
        {
            resourceNameDecoder = hdmnknygwm;
            Instance = new StringTable();
        }

        private StringTable()
        {
            MemoryStream memoryStream =
                AesStreamDecryptor.DecryptStream(typeof(StringTable).GetTypeInfo().Assembly.GetManifestResourceStream(resourceNameDecoder(
                    0)));
            BinaryReader reader = new BinaryReader(memoryStream);
            strings = new Dictionary<int, string>();
            long length = memoryStream.Length;
            while (memoryStream.Position < length)
            {
                strings.Add(((int)memoryStream.Position + 6) ^ 26032, reader.ReadString());
            }
        }

        public string GetString(int key)
        {
            return strings[key];
        }
    }

    private delegate string ResourceNameDecoder(int key);

    public static string hdmnknygwl(int key)
    {
        return StringTable.Instance.GetString(key);
    }

    public static string hdmnknygwm(int key)
    {
        var array = "".ToCharArray();
        for (var i = array.Length - 1; i >= 0; i--)
        {
            array[i] = (char)(array[i] ^ 120 ^ key);
        }

        return new string(array);
    }
}
