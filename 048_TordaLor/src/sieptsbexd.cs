/*
 * Serves strings by integer key from an embedded resource that is decrypted and read into a
 * dictionary once, when the nested table is initialized. tflskcidno does the lookup, and
 * tflskcidnp supplies the resource name.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal sealed class sieptsbexd
{
    private delegate string Decoder(int key);

    private sealed class StringTable
    {
        private static readonly Decoder decode = tflskcidnp;
        public static readonly StringTable Instance = new StringTable();

        private readonly Dictionary<int, string> dict;

        private StringTable()
        {
            var asm = Assembly.GetExecutingAssembly();
            var stream = StreamDecryptor.DecryptStream(asm.GetManifestResourceStream(decode(0)));
            var reader = new BinaryReader(stream);
            var streamLen = stream.Length;
            dict = new Dictionary<int, string>();
            while (stream.Position < streamLen)
            {
                // The key comes from the stream offset before the string is read, so offset 0
                // gives (0 + 29) ^ 31502 = 31507.
                var key = ((int) stream.Position + 29) ^ 31502;
                var text = reader.ReadString();
                dict.Add(key, text);
            }
        }

        public string Get(int key)
        {
            // A key that is not in the table throws KeyNotFoundException.
            return dict[key];
        }
    }

    public static string tflskcidno(int key)
    {
        return StringTable.Instance.Get(key);
    }

    public static string tflskcidnp(int key)
    {
        var str = "".ToCharArray();
        var len = str.Length;
        while ((len -= 1) >= 0)
        {
            // Each char is XORed with 122 and the key, walking from the last char to the first.
            str[len] = (char) (str[len] ^ 122 ^ key);
        }

        return new string(str);
    }
}
