/*
 * Reads length-prefixed strings from an embedded resource into a singleton table and returns them
 * by integer key. The resource name comes from Decode, which XORs each character of a fixed
 * literal with 126 ^ key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
 
internal sealed class ResourceStrings
{
    private delegate String StringDecoder(Int32 input);

    private sealed class StringTable {
        private static readonly StringDecoder decoder = Decode;
        public static readonly StringTable Instance = new StringTable();

        private Dictionary<Int32, String> strings = null;
        private StringTable() {
            Stream stream = qcenollsnr.prgjvkxtkz(Assembly.GetExecutingAssembly().GetManifestResourceStream(decoder(0)));
            strings = new Dictionary<Int32, String>();
            using (BinaryReader binaryReader = new BinaryReader(stream)) {
                Int64 length = stream.Length;
                while (stream.Position < length) {
                    // Each key is the record's start offset plus 11, XORed with 20307, so a record
                    // at offset 0 gets 11 ^ 20307 = 20312.
                    strings.Add(((Int32)stream.Position + 11) ^ 20307, binaryReader.ReadString());
                }
            }
        }
        /// <summary>
        /// A key that matches no record start throws KeyNotFoundException.
        /// </summary>
        public String Get(Int32 offset) { return strings[offset]; }
    }
    public static String Get(Int32 input) {
        return StringTable.Instance.Get(input);
    }

    public static String Decode(Int32 key) {
        Char[] chars = "/8\u000B\u0011\u0010".ToCharArray();
        for (Int32 index = chars.Length - 1; index >= 0; index--) {
            chars[index] = (Char)(chars[index] ^ (126 ^ key));
        }
        return new String(chars);
    }
}
