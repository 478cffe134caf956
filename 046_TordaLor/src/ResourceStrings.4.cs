using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal sealed class ResourceStrings
{
    private const int CharKey = 113;
    private const int PositionOffset = 4;
    private const int PositionMask = 9162;

    public static string Get(int id)
    {
        return ResourceStrings.StringTable.Instance.Lookup(id);
    }

    public static string Decode(int id)
    {
        char[] array = "".ToCharArray();

        for (int i = array.Length - 1; i >= 0; i--)
        {
            array[i] = (char)(array[i] ^ CharKey ^ id);
        }

        return new string(array);
    }

    private sealed class StringTable
    {
        private static readonly ResourceStrings.StringDecoder Decoder;
        public static readonly ResourceStrings.StringTable Instance;
        private Dictionary<int, string> entries;

        static StringTable()
        {
            Decoder = new ResourceStrings.StringDecoder(Decode);
            Instance = new ResourceStrings.StringTable();
        }

        private StringTable()
        {
            Stream stream = bufwyouiqc.icanxgyqjo(Assembly.GetExecutingAssembly().GetManifestResourceStream(Decoder(0)));
            long length = stream.Length;
            BinaryReader binaryReader = new BinaryReader(stream);
            entries = new Dictionary<int, string>();

            while (stream.Position < length)
            {
                entries.Add(unchecked(((int)stream.Position + PositionOffset) ^ PositionMask), binaryReader.ReadString());
            }
        }

        public string Lookup(int id)
        {
            return entries[id];
        }
    }

    private delegate string StringDecoder(int id);
}
