/*
 * Produces the lowercase hex SHA-1 digest of a string; the byte overload first decodes its input
 * as UTF-8 and hashes that text.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class HexEncoding
    {
        public static string BytesToHex(byte[] content)
        {
            return TextToHex($"{Encoding.UTF8.GetString(content)}");
        }
        
        public static string TextToHex(string url)
        {
            var data = Encoding.UTF8.GetBytes(url);
            var hash = SHA1.Create().ComputeHash(data);
            // BitConverter gives "AB-CD-..."; removing the dashes and lowercasing leaves 40 hex
            // digits for the 20-byte hash.
            return BitConverter.ToString(hash).Replace("-", null).ToLower(CultureInfo.InvariantCulture);
        }
    }
}
