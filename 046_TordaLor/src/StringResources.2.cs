/// <summary>
/// Returns strings by integer id from a table built once, when first used, by reading an embedded
/// resource whose name comes from XorDecode with key 0.
/// </summary>
internal sealed class StringResources {
    public static string GetString(int id) {
        return StringResources.StringTable.Instance.Lookup(id);
    }
    public static string XorDecode(int key) {
        char[] chars = "ãîöÃÒ".ToCharArray();
        int index = chars.Length;
        while (--index >= 0) {
            // Each character is XORed with 155 and with the key, walking from the last index down.
            chars[index] = (char)(chars[index] ^ 155 ^ key);
        }
        return new string(chars);
    }
    public StringResources() {
    }
    private sealed class StringTable {
        private static readonly StringResources.StringDecoder decoder;
        public static readonly StringResources.StringTable Instance;
        private System.Collections.Generic.Dictionary<int, string> strings;
        static StringTable() {
            decoder = new StringResources.StringDecoder(StringResources.XorDecode);
            Instance = new StringResources.StringTable();
        }
        private StringTable() {
            System.IO.Stream stream = StreamUtil.xwlkhjtohk(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(decoder.Invoke(0)));
            long length = stream.Length;
            System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
            strings = new System.Collections.Generic.Dictionary<int, string>();
            while (stream.Position < length) {
                // Each key is the string's starting stream offset plus 40, XORed with 31734;
                // offset 0 gives key 31710.
                strings.Add(unchecked(((int)stream.Position + 40) ^ 31734), reader.ReadString());
            }
        }
        public string Lookup(int id) {
            // An id with no entry throws KeyNotFoundException.
            return strings[id];
        }
    }
    private delegate string StringDecoder(int key);
}
