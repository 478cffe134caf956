/*
 * Computes a SHA-512 digest by feeding the bytes to TransformBlock in 256-byte chunks. It then
 * closes the hash with an empty final block and returns the digest as hex text with toLower false.
 * The string overload hashes the UTF-8 bytes. The result equals a one-shot SHA-512 of the same
 * bytes.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using TordaLor;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class SHA512Utils
    {
        public static string ComputeHash(byte[] dataToHash)
        {
            using var shaAlgorithm  = System.Security.Cryptography.SHA512.Create();
            using (var binReader = new BinaryReader(new MemoryStream(dataToHash)))
            {
                var buffer = new byte[256];
                do
                {
                    var read = binReader.Read(buffer, 0, buffer.Length);
                    if (read > 0)
                    {
                        shaAlgorithm.TransformBlock(buffer, 0, read, null, 0);
                    }
                    else
                    {
                        break;
                    }
                } while (true);
            }

            shaAlgorithm.TransformFinalBlock(new byte[]{}, 0, 0);
            const bool toLower = false;
            return shaAlgorithm.Hash.ToHexadecimalString(toLower);
        }
        
        public static string ComputeHash(string dataToHash)
        {
            return ComputeHash(Encoding.UTF8.GetBytes(dataToHash));
        }
    }
}
