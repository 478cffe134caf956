/*
 * NormalizeText passes the message to SignCore and returns the string SignCore produces.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Standard.Licensing;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static partial class ByteTextConverter
    {
        public static string NormalizeText(string message)
        {
            return SignCore(message);
        }
    }
}
