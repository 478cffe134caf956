/// <summary>
/// Loads a table of strings from an embedded resource once, on first use, and returns entries by
/// integer id. The resource name comes from XorDecode through a delegate, and the stream passes
/// through StreamDecryptor before reading.
/// </summary>
internal sealed class StringLookup
{
    public static string Lookup(int id)
    {
        return ResourceTable.Instance.GetEntry(id);
    }

    public static string XorDecode(int key)
    {
        var chars = "ÄòåùÓ".ToCharArray();
        var lvl = chars.Length; while ((lvl -= 1) >= 0) chars[lvl] = (char)(chars[lvl] ^ 129 ^ key);
        return new string(chars);
    }

    private sealed class ResourceTable
    {
        private static readonly StringResolver resolver;
        public static readonly ResourceTable Instance;
        private System.Collections.Generic.Dictionary<int, string> entries;

        static ResourceTable()
        {
            resolver = XorDecode;
            Instance = new();
        }

        private ResourceTable()
        {
            var stream = StreamDecryptor.Decrypt(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resolver.Invoke(0)));
            var streamLength = stream.Length;
            var reader = new System.IO.BinaryReader(stream);
            entries = new();
            while (stream.Position < streamLength)
            {
                // Each key comes from the entry's start offset before ReadString advances it:
                // offset 0 gives (0 + 84) ^ 11933 = 11977.
                entries.Add(((int)stream.Position + 84) ^ 11933, reader.ReadString());
            }
        }

        public string GetEntry(int id)
        {
            // An id the loader never produced throws KeyNotFoundException.
            return entries[id];
        }
    }

    private delegate string StringResolver(int key);
}
