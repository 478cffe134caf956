/*
 * Converts raw bytes to text as UTF-8, and Base64 text to a string decoded as ASCII.
 */
using System;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class EncodingExtensions
    {
        public static string EncodeBytes(byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes);
        }

        public static string EncodeText(string bytes)
        {
            return Encoding.ASCII.GetString(Convert.FromBase64String(bytes));
        }
    }
}
