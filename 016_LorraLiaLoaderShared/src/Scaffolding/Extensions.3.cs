namespace LorraLia.Loader.Shared.Scaffolding
{
    using System;
    using System.Globalization;
    using System.IdentityModel.Tokens.Jwt;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using Grpc.Core;
    using LoaderAuthenticationProtocol;
    using Org.BouncyCastle.Asn1.X509;
    using Org.BouncyCastle.Crypto;
    using Org.BouncyCastle.Crypto.Digests;
    using Org.BouncyCastle.Crypto.Engines;
    using Org.BouncyCastle.Crypto.Signers;
    using TordaLor.Logging;
    using Standard.Licensing;
    using Standard.Licensing.Security.Cryptography;
    using Standard.Licensing.Validation;
    using EyeLicenseType = Api.EyeLicenseType;

    public static class GrpcExtensions
    {
        /// <summary>
        /// Adapts a gRPC response stream to IObservable so callers can subscribe instead of pulling
        /// items with MoveNext.
        /// </summary>
        public static IObservable<T> ToObservable<T>(this IAsyncStreamReader<T> asyncStreamReader)
        {
            return new ObservableStream<T>(asyncStreamReader);
        }

        /// <summary>
        /// Reads the client version header. Throws InvalidOperationException when the header is
        /// absent, because GetFirstValue uses First.
        /// </summary>
        public static string GetTextValue(this Metadata metadata)
        {
            return metadata.GetFirstValue(HeaderKeys.ClientVersion);
        }

        private static string GetFirstValue(this Metadata metadata, string key)
        {
            // If the key appears more than once, the first entry wins and the rest are ignored.
            return metadata.GetAll(key).Select(x => x.Value).First();
        }

        public static Version GetVersionValue(this Metadata metadata)
        {
            // Version.Parse throws FormatException on malformed text. For example, "1.4.0" parses
            // and "abc" throws.
            var versionRaw = metadata.GetTextValue();
            return Version.Parse(versionRaw);
        }

        public static void SetTextValue(this Metadata metadata, string headerValue)
        {
            metadata.SetHeaderValue(HeaderKeys.ClientVersion, headerValue);
        }

        public static void SetVersionValue(this Metadata metadata, Version headerValue)
        {
            // Version.ToString gives text such as "1.4.0", which GetVersionValue parses back with
            // Version.Parse.
            metadata.SetTextValue(headerValue.ToString());
        }

        public static void SetCulture(this Metadata metadata, CultureInfo cultureInfo)
        {
            // The culture travels as its name, for example "en-US", and GetCulture rebuilds it
            // from that name.
            metadata.SetHeaderValue(HeaderKeys.Culture, cultureInfo.ToString());
        }

        public static CultureInfo GetCulture(this Metadata metadata)
        {
            var cultureRaw = metadata.GetFirstValue(HeaderKeys.Culture);
            // GetCultureInfo returns a cached, read-only instance and throws
            // CultureNotFoundException for unknown names.
            return CultureInfo.GetCultureInfo(cultureRaw);
        }
    }

    public partial class ObservableStream<T> : IObservable<T>
    {
    }

    public partial class DisposableHandle<T> : IDisposable
    {
    }

    public static class JwtClaimExtensions
    {
        public const string Claims_License = "license";
        
        public const string Claims_Hwid = "hwid";

        public static string GetLicenseClaim(this JwtSecurityToken jwt)
        {
            // The claim type comparison is ordinal and case-sensitive. Returns null when the token
            // has no such claim.
            var value = jwt.Payload.Claims.FirstOrDefault(x => string.Equals(x.Type, Claims_License))?.Value;
            return value;
        }
        
        public static string GetHwidClaim(this JwtSecurityToken jwt)
        {
            var value = jwt.Payload.Claims.FirstOrDefault(x => string.Equals(x.Type, Claims_Hwid))?.Value;
            return value;
        }
    }
}
