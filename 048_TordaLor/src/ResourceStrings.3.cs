/*
 * Returns strings by integer id from a table that the nested singleton builds once, by reading
 * every string in an embedded resource stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal sealed class ResourceStrings
{
    public static string GetString(int id)
    {
        return ResourceTable.Instance.GetEntry(id);
    }

    private delegate string StringDecoder(int key);

    public static string DecryptText(int key)
    {
        var array = "ðÞÙóï".ToCharArray();
        for (int num = array.Length - 1; num >= 0; num--)
        {
            // Each char is XORed with a constant and the key, so the output depends on key.
            array[num] = (char)(array[num] ^ 157 ^ key);
        }

        return new string(array);
    }

    private sealed class ResourceTable
    {
        private static readonly StringDecoder decoder;

        public static readonly ResourceTable Instance;

        private Dictionary<int, string> entries;

        static ResourceTable()
        {
            // The decoder must be set before Instance is built, because the constructor calls it
            // to name the resource stream.
            decoder = ResourceStrings.DecryptText;
            Instance = new ResourceTable();
        }

        private ResourceTable()
        {
            entries = new Dictionary<int, string>();
            Stream stream = wkrdvtkviv.excemgiuzw(Assembly.GetExecutingAssembly()
                .GetManifestResourceStream(decoder(0)));
            long length = stream.Length;
            BinaryReader binaryReader = new BinaryReader(stream);
            while (stream.Position < length)
            {
                // The id comes from the stream offset taken before each read, so it is tied to the
                // entry's position in the resource.
                entries.Add(((int)stream.Position + 25) ^ 18413,
                    binaryReader.ReadString());
            }
        }

        public string GetEntry(int id)
        {
            // An id not in the table throws KeyNotFoundException.
            return entries[id];
        }
    }
}
