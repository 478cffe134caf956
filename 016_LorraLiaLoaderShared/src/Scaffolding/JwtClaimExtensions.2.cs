/*
 * Names two JWT claim types, one for the license and one for the hardware id, as compile-time
 * constants.
 */
using System.IdentityModel.Tokens.Jwt;
using Google.Protobuf.WellKnownTypes;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;
using TordaLor;
using TordaLor.Scaffolding;
using Standard.Licensing;
using Standard.Licensing.Security;
using Standard.Licensing.Validation;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public static class JwtClaimExtensions
    {
        /// <summary>
        /// Const values are copied into calling assemblies at compile time, so changing them means
        /// rebuilding those callers.
        /// </summary>
        public const string LicenseClaim = "license";
        public const string HwidClaim = "hwid";
    }
}
