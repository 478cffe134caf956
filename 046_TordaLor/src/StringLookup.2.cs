using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace TordaLor;

internal sealed class StringLookup
{
    private delegate string StringDecoder(int id);

    private sealed class ResourceTable
    {
        private static readonly StringLookup.StringDecoder Decoder;

        public static readonly StringLookup.ResourceTable Instance;

        private Dictionary<int, string> strings;

        static ResourceTable()
        {
            // Decoder must be assigned before Instance is built, because the constructor calls it
            // to name the resource.
            Decoder = new StringLookup.StringDecoder(StringLookup.Decode);
            Instance = new StringLookup.ResourceTable();
        }

        private ResourceTable()
        {
            var stream = PayloadDecoder.DecodePayload(Assembly.GetExecutingAssembly().GetManifestResourceStream(Decoder.Invoke(0)));
            long length = stream.Length;
            var reader = new BinaryReader(stream);
            strings = new Dictionary<int, string>();
            while (stream.Position < length)
            {
                // The key comes from the entry's start offset, read before ReadString advances the
                // stream. An entry at offset 0 gets (0 + 84) ^ 32443 = 32495. Offsets are
                // distinct, so Add never meets a duplicate.
                var key = ((int)stream.Position + 84) ^ 32443;
                strings.Add(key, reader.ReadString());
            }
        }

        public string Lookup(int id)
        {
            // An id matching no entry's start offset throws KeyNotFoundException.
            return strings[id];
        }
    }

    public static string GetString(int id)
    {
        return StringLookup.ResourceTable.Instance.Lookup(id);
    }

    public static string Decode(int id)
    {
        char[] source = "Õåõî".ToCharArray();
        int index = source.Length;
        while (--index >= 0)
        {
            source[index] = (char)(source[index] ^ 151 ^ id);
        }
        return new string(source);
    }
}
