namespace LorraLia.Loader.Shared.Scaffolding
{
    using System.Security.Cryptography;
    using System.Text;

    public static class HashExtensions
    {
        /// <summary>
        /// Returns the SHA-256 of the UTF-8 bytes as 64 lowercase hex characters.
        /// </summary>
        public static string HashString(string input)
        {
            using var hash = SHA256.Create();
            var digest = hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            // Two hex digits per byte: 32 bytes give 64 characters.
            var builder = new StringBuilder(digest.Length * 2);
            foreach (var t in digest)
            {
                // The "x2" format pads with a leading zero, so 0x0A becomes "0a" and every byte
                // takes exactly two characters.
                builder.AppendFormat("{0:x2}", t);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Hashes the data with SHA-256 first, so the result is a digest and not the hex of the
        /// input bytes.
        /// </summary>
        public static string ToHexString(byte[] data)
        {
            using var sha1 = SHA256.Create();
            var encrypted = sha1.ComputeHash(data);
            var builder = new StringBuilder(encrypted.Length * 2);
            foreach (var t in encrypted)
            {
                builder.AppendFormat("{0:x2}", t);
            }

            return builder.ToString();
        }
    }
}
