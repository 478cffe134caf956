/*
 * Produces lowercase hexadecimal SHA-1 digests using the BouncyCastle digest and hex encoder.
 * ComputeStringHash encodes the text as UTF-8 and passes the bytes to ToHashString, which hashes
 * the whole array in one update. A SHA-1 digest is 20 bytes, so every result is 40 characters
 * long. For example, "abc" becomes 3 bytes and then a 40-character string.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.X509;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class HashExtensions
    {
        public static string ToHashString(byte[] data)
        {
            var sha1Hasher = new Sha1Digest();
            sha1Hasher.BlockUpdate(data, 0, data.Length);

            var digest = new byte[sha1Hasher.GetDigestSize()];
            sha1Hasher.DoFinal(digest, 0);

            var sha1Hex = Hex.ToHexString(digest);
            return sha1Hex;
        }
        
        public static string ComputeStringHash(string str)
        {
            var data = System.Text.Encoding.UTF8.GetBytes(str);
            return ToHashString(data);
        }
    }
}
