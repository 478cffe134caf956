using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace TordaLor.Native;

internal static class Embedded_Env
{
    private static readonly Func<int, string> GetClassificationByObfuscatedId;
    private static readonly MappedStrings Mapped;

    static Embedded_Env()
    {
        GetClassificationByObfuscatedId = Deobfuscate;
        Mapped = new MappedStrings();
    }

    public static string Get(int id)
    {
        return Mapped.Get(id);
    }
        
    public static string Deobfuscate(int id)
    {
        var bytes = "íâÕÒÌ".ToCharArray();
        var i = bytes.Length;

        while (--i >= 0)
        {
            // Walks from the last char down, XORing each with 133 and with id.
            bytes[i] = (char)(bytes[i] ^ 133 ^ id);
        }

        return new string(bytes);
    }
        
    private sealed class MappedStrings
    {
        private readonly Dictionary<int, string> dictionary;

        public MappedStrings()
        {
            dictionary = new Dictionary<int, string>();
            // ReSharper disable once AssignNullToNotNullAttribute
            using Stream memoryStream = StreamDecryptor.DecryptStream(Assembly.GetExecutingAssembly().GetManifestResourceStream(GetClassificationByObfuscatedId(0)));
            using var reader = new BinaryReader(memoryStream);
            var length = memoryStream.Length;
            while (memoryStream.Position < length)
            {
                // The key is the string's start offset plus 90, XORed with 36273. For example,
                // offset 0 gives 90 ^ 36273 = 36331.
                dictionary.Add(((int)memoryStream.Position + 90) ^ 36273, reader.ReadString());
            }
        }
        public string Get(int id)
        {
            // An id with no entry throws KeyNotFoundException.
            return dictionary[id];
        }
    }
}
