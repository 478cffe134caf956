/// <summary>
/// Loads strings from an embedded resource once, on first use, and serves them by integer key;
/// DecodeName produces the resource name at run time.
/// </summary>
internal sealed class ResourceStrings {
    private delegate string NameDecoder(int key);

    private sealed class StringTable {
        private static readonly ResourceStrings.NameDecoder nameDecoder = default;
        public static readonly ResourceStrings.StringTable Instance = default;
        private System.Collections.Generic.Dictionary<int, string> strings = default;

        /// <summary>
        /// nameDecoder must be set before Instance is built, because the constructor calls it to
        /// name the resource.
        /// </summary>
        static StringTable() {
            nameDecoder = DecodeName;
            Instance = new StringTable();
        }

        private StringTable() {
            long length = default(long);
            System.IO.BinaryReader reader = default(System.IO.BinaryReader);
            System.IO.Stream stream = astubiohez.ayxsugrwea(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(nameDecoder.Invoke(0)));
            length = stream.Length;
            reader = new System.IO.BinaryReader(stream);
            strings = new System.Collections.Generic.Dictionary<int, string>();
            while (stream.Position < length) {
                // Each key comes from the string's start offset, so position 0 gives (0 + 80) ^
                // 20397 = 20477; offsets only rise, so keys stay distinct.
                strings.Add(((int)stream.Position + 80) ^ 20397, reader.ReadString());
            }
        }

        public string Get(int key) {
            // An unknown key throws KeyNotFoundException rather than returning null.
            return strings[key];
        }
    }

    public static string GetString(int key) {
        return ResourceStrings.StringTable.Instance.Get(key);
    }

    public static string DecodeName(int key) {
        char[] chars = "\r5\u0004\u000C\u0017".ToCharArray();
        var index = chars.Length;
        while (--index >= 0) {
            chars[index] = (char)(chars[index] ^ 111 ^ key);
        }
        return new string(chars);
    }
}
