/*
 * Loads strings from an embedded resource once and serves them by integer key. The resource is
 * named by DecodeName(0) and passed through StreamDecryptor. Each string is keyed from the stream
 * position where it starts.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal sealed class StringTable
{
    public static string GetString(int index)
    {
        return Storage.Instance.GetString(index);
    }

    public static string DecodeName(int key)
    {
        var chars = "úýÍé".ToCharArray();
        var position = chars.Length;
        // The loop walks from the last character to the first and rewrites each one in place.
        while ((position -= 1) >= 0)
        {
            // Each character is XORed with 153 and with key, so different keys give different
            // names.
            chars[position] = (char)(chars[position] ^ 153 ^ key);
        }
        return new string(chars);
    }

    internal static int GetCode(int value)
    {
        if (value == 82)
            return -24;
        if (value == 85)
            return -53;
        // The offset cases map the inputs 98, 100, 103 and 104. For example, 103 gives case 5 and
        // returns -49.
        switch (value - 98)
        {
            case 0:
                return -60;
            case 2:
                return -50;
            case 5:
                return -49;
            case 6:
                return -57;
        }
        return -1;
    }

    private delegate string NameDecoder(int key);

    private sealed class Storage
    {
        private static readonly NameDecoder ResourceNameDecoder;
        public static readonly Storage Instance;
        private readonly Dictionary<int, string> stringsByOffset;

        /// <summary>
        /// ResourceNameDecoder must be assigned before Instance is created, because the constructor
        /// calls it to name the resource.
        /// </summary>
        static Storage()
        {
            ResourceNameDecoder = DecodeName;
            Instance = new Storage();
        }

        private Storage()
        {
            var stream = StreamDecryptor.DecryptStream(Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceNameDecoder(0)));
            var length = stream.Length;
            var reader = new BinaryReader(stream);
            stringsByOffset = new Dictionary<int, string>();
            while (stream.Position < length)
            {
                // The key comes from the stream position before the read, plus 33 and XORed with
                // 36609. Callers must pass this transformed value, not the raw offset.
                stringsByOffset.Add(((int)stream.Position + 33) ^ 36609, reader.ReadString());
            }
        }

        /// <summary>
        /// A key that was never stored throws KeyNotFoundException.
        /// </summary>
        public string GetString(int index) => stringsByOffset[index];
    }
}
