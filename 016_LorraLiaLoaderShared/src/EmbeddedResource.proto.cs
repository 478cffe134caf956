internal sealed class LocalizedStrings
{
    private sealed class StringTable
    {
        private static readonly StringKeyResolver keyResolver;

        public static readonly StringTable Instance;

        private System.Collections.Generic.Dictionary<int, string> strings;

        static StringTable()
        {
            keyResolver = DecodeKey;
            Instance = new StringTable();
        }

        private StringTable()
        {
            // The resource name comes from keyResolver, so the static constructor must assign
            // keyResolver before it creates Instance.
            System.IO.MemoryStream networkStream = AesStreamDecryptor.DecryptStream(System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(StringTable)).Assembly.GetManifestResourceStream(keyResolver(0)));
            long length = networkStream.Length;
            System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(networkStream);
            strings = new System.Collections.Generic.Dictionary<int, string>();
            // Each string is stored under the stream position where it starts. Positions only
            // grow, so Add never sees a duplicate key.
            while (networkStream.Position < length)
            {
                // The key is taken from Position before ReadString moves it. A string at position
                // 0 is stored under (0 + 93) ^ 6285 = 6352.
                strings.Add(((int)networkStream.Position + 93) ^ 6285, binaryReader.ReadString());
            }
        }

        public string Lookup(int key)
        {
            // An unknown key throws KeyNotFoundException.
            return strings[key];
        }
    }

    private delegate string StringKeyResolver(int key);

    public static string GetString(int key)
    {
        return StringTable.Instance.Lookup(key);
    }

    public static string DecodeKey(int key)
    {
        char[] array = "îóèßô".ToCharArray();
        for (int num = array.Length; num-- > 0; array[num] = (char)(array[num] ^ 0x268 >> 2 ^ key))
        {
        }

        return new string(array);
    }
}
