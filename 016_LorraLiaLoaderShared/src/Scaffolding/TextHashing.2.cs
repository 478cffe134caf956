/*
 * Turns bytes, or UTF-8 text, into a SHA-1 digest written as its 20 byte values in decimal, joined
 * by underscores, so a digest starting with bytes 10 and 255 begins "10_255_".
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace LorraLia.Loader.Shared.Scaffolding;

public static class TextHashing
{
    public static string GetHumanHash(byte[] convertStringToByteArray)
    {
        var sha1CryptoServiceProvider = new SHA1CryptoServiceProvider();
        var hash = sha1CryptoServiceProvider.ComputeHash(convertStringToByteArray);
        var hash64 = hash.Select(x => (int)x);
        
        return string.Join("_", hash64);
    }
    
    public static string GetHumanHash(string str)
    {
        return GetHumanHash(Encoding.UTF8.GetBytes(str));
    }
}
