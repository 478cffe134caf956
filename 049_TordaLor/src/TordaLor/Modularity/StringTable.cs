/*
 * Loads every string from an embedded resource into a dictionary the first time GetString is
 * called, then returns strings by integer key; the resource name comes from DecodeString(0).
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace TordaLor.Modularity
{
    internal sealed class StringTable
    {
        private delegate string NameDecoder(int key);

        private sealed class Cache
        {
            private static readonly NameDecoder nameDecoder;

            public static readonly Cache Instance;

            private Dictionary<int, string> strings;

            static Cache()
            {
                // nameDecoder must be set before Instance is built, because the private
                // constructor calls it.
                nameDecoder = DecodeString;
                Instance = new Cache();
            }

            private Cache()
            {
                Stream stream = hmqkxvluko.tquebgbzan(Assembly.GetExecutingAssembly().GetManifestResourceStream(nameDecoder(0)));
                BinaryReader reader = new BinaryReader(stream);
                strings = new Dictionary<int, string>();
                long length = stream.Length;
                while (stream.Position < length)
                {
                    // Each key comes from the string's starting offset: the string at offset 0
                    // gets (0 + 23) ^ 32948 = 32931. This relies on the stream exposing Length and
                    // Position.
                    strings.Add(((int)stream.Position + 23) ^ 32948, reader.ReadString());
                }
            }

            public string Lookup(int id)
            {
                // An id that is not in the resource throws KeyNotFoundException.
                return strings[id];
            }
        }

        public static string GetString(int id)
        {
            return Cache.Instance.Lookup(id);
        }

        public static string DecodeString(int key)
        {
            char[] chars = "ôÄÀä".ToCharArray();

            for (int i = chars.Length - 1; i >= 0; i--)
            {
                // With key 0, which the cache passes, only the XOR with 133 changes the
                // characters.
                chars[i] = (char)(chars[i] ^ 133 ^ key);
            }

            return new string(chars);
        }
    }
}
