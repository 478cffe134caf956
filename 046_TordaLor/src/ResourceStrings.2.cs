/// <summary>
/// Serves strings by integer key from a table that is built once, when the nested class is first
/// used, from an embedded resource stream. The resource name comes from XorDecode(0), and the
/// stream passes through StreamDecompressor.olwukttxfw. Each length-prefixed string is read in
/// order and keyed by its one-based byte offset XOR 37039.
/// </summary>
internal sealed class ResourceStrings
{
    public static string GetString(int kidnyfqejz) => StringTable.Instance.Lookup(kidnyfqejz);

    public static string XorDecode(int kidnyfqejz)
    {
        char[] a = "6\u0015\u00064=".ToCharArray(); int b = a.Length;
        while ((b -= 1) >= 0)
        {
            // Each char is XORed with both 103 and the caller's key, so changing the key changes
            // every output char.
            a[b] = (char)(a[b] ^ 103 ^ kidnyfqejz);
        }
        return new string(a);
    }

    private sealed class StringTable
    {
        private static readonly StringLookup Decoder;
        public static readonly StringTable Instance;
        private System.Collections.Generic.Dictionary<int, string> strings;

        static StringTable()
        {
            Decoder = new StringLookup(XorDecode);
            Instance = new StringTable();
        }

        private StringTable()
        {
            System.IO.Stream a = StreamDecompressor.olwukttxfw(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(Decoder.Invoke(0)));
            long b = a.Length;
            System.IO.BinaryReader c = new System.IO.BinaryReader(a);
            strings = new System.Collections.Generic.Dictionary<int, string>();
            while (a.Position < b)
            {
                // The key is computed before ReadString advances Position, so it reflects the
                // string's starting offset; a string at offset 0 gets 1 ^ 37039 = 37038.
                strings.Add(((int)a.Position + 1) ^ 37039, c.ReadString());
            }
        }

        /// <summary>
        /// An unknown key throws KeyNotFoundException from the Dictionary indexer.
        /// </summary>
        public string Lookup(int kidnyfqejz) => strings[kidnyfqejz];
    }

    private delegate string StringLookup(int kidnyfqejz);
}
