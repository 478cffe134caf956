/*
 * Serves strings by integer key from an embedded resource that is decrypted on first use.
 * DecodeKey(0) gives the resource name, StreamDecryptor decrypts the stream, and each string goes
 * into a dictionary keyed by its byte position.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal sealed class ResourceStrings
{
        public static string GetString(int key)
        {
            return StringTable.Instance.Lookup(key);
        }

        public static string DecodeKey(int key)
        {
            var chars = "65\u00033\u0013".ToCharArray();
            for (var i = chars.Length - 1; i >= 0; i--)
            {
                // Each char is XORed with both 100 and key, so the same key always yields the same
                // name.
                chars[i] = (char)(chars[i] ^ 100 ^ key);
            }

            return new string(chars);
        }

        private sealed class StringTable
        {
            private static readonly StringResolver resolver;

            public static readonly StringTable Instance;

            private Dictionary<int, string> strings;

            static StringTable()
            {
                resolver = DecodeKey;
                // The constructor calls resolver, so resolver must be assigned before this line.
                Instance = new();
            }

            private StringTable()
            {
                var stream = StreamDecryptor.DecryptStream(Assembly.GetExecutingAssembly().GetManifestResourceStream(resolver(0)));
                var reader = new BinaryReader(stream);
                strings = new Dictionary<int, string>();
                var length = stream.Length;
                while (stream.Position < length)
                {
                    // Key is (start position + 62) ^ 20348; the first string, at position 0, gets
                    // 62 ^ 20348 = 20290.
                    strings.Add(((int)stream.Position + 62) ^ 20348, reader.ReadString());
                }
            }

            public string Lookup(int key)
            {
                // A key with no entry throws KeyNotFoundException.
                return strings[key];
            }
        }

        private delegate string StringResolver(int key);
}
