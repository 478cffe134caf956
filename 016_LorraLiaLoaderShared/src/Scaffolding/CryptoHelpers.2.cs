using System;
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class CryptoHelpers
    {
        public static string HashText(string str)
        {
            using var md5 = new MD5CryptoServiceProvider();
            var hash = md5.ComputeHash(Encoding.Default.GetBytes(str));
            var result = BitConverter.ToString(hash);
            return result.Replace("-", "");
        }

        public static string ToHexString(byte[] src)
        {
            using var md5 = new MD5CryptoServiceProvider();
            var hash = md5.ComputeHash(src);
            var result = BitConverter.ToString(hash);
            return result.Replace("-", "");
        }
    }
}
