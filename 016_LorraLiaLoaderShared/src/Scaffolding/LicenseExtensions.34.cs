using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using LorraLia.Loader.Shared.Api;
using Org.BouncyCastle.OpenSsl;
using Standard.Licensing;
using Standard.Licensing.Validation;
using Version = System.Version;

namespace LorraLia.Loader.Shared.Scaffolding
{
    /// <summary>
    /// Maps license fields onto named additional attributes; both sides must use the same keys for
    /// a license to read back correctly.
    /// </summary>
    public static class LicenseExtensions
    {
        /// <summary>
        /// Each key's stored name is its own field name, so renaming a field changes the attribute
        /// key and breaks existing licenses.
        /// </summary>
        public static readonly string LicenseKeyOne = nameof(LicenseKeyOne);
        public static readonly string LicenseKeyTwo = nameof(LicenseKeyTwo);
        public static readonly string LicenseKeyThree = nameof(LicenseKeyThree);
        public static readonly string LicenseKeyFour = nameof(LicenseKeyFour);
        public static readonly string LicenseKeyFive = nameof(LicenseKeyFive);
        public static readonly string LicenseKeySix = nameof(LicenseKeySix);
        public static readonly string LicenseKeySeven = nameof(LicenseKeySeven);
        public static readonly string LicenseKeyEight = nameof(LicenseKeyEight);
        private static readonly string MajorEyeVersionPropertyName = nameof(MajorEyeVersionPropertyName);
        private static readonly string MinorEyeVersionPropertyName = nameof(MinorEyeVersionPropertyName);
        private static readonly string BuildEyeVersionPropertyName = nameof(BuildEyeVersionPropertyName);

        /// <summary>
        /// The certificate PEM is parsed and its public key is re-encoded as base64 DER
        /// SubjectPublicKeyInfo, the form Signature expects.
        /// </summary>
        public static IValidationChain ValidateWithProduct(this IStartValidationChain source, License actual, string certificatePem)
        {
            var stringReader = new StringReader(certificatePem);
            // The cast throws if the PEM holds something other than a certificate.
            var certificate = (Org.BouncyCastle.X509.X509Certificate) new PemReader(stringReader).ReadObject();
            var publicKey = Org.BouncyCastle.X509.SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(certificate.GetPublicKey());
            return source
                .Signature(Convert.ToBase64String(publicKey.GetDerEncoded()));
        }   
        
        public static IValidationChain ValidateLicense(this IStartValidationChain source, License actual)
        {
            var rawCertPub = @"-----BEGIN CERTIFICATE-----
MIIFHzCCAwegAwIBAgIUDwLsOBo3hy5MKCM78PeFQKiEBYIwDQYJKoZIhvcNAQEL
BQAwFDESMBAGA1UEAwwJRXllQXVyYXMzMB4XDTIyMTEyODA0MjU0MFoXDTIzMTEy
ODA0MjU0MFowFDESMBAGA1UEAwwJRXllQXVyYXMzMIICIjANBgkqhkiG9w0BAQEF
AAOCAg8AMIICCgKCAgEAsERFfhgZoy4W5U+ODifDCEkFHH9rZ9lAbRvY3EFzZKmp
gRbrWV4cONE2ODJhz6/BOzRlAbT1Cqy429pMz9B1t6ym5AdPU7cRSRi+XJPRk6SF
Iwhl4mehTi5H1zh4t5coOSJs+oh2RWZ54bm5xetJivHB/AKGhY1LRyqcxGr7kTQ7
WG1tJ8QlSb1GsqY+x0AmfTvmZ/SBRfmS8eFrELSV7PiL1lUUFrkkC7CsbbaLi6D4
o3ekqIczkF80VSLeiJkVT6v3PInXYFSKBYrkwvV8+94R6wjF8imhRfgFnBUMmmqE
yDVj12f2BEORs0xtC5p0TogR0zIo4KzoO97MMUGVaeIf1ofM+IuZgiETxHJ9yaRK
Otj4OhqN4FKUAed/4g6TOCDoHURMDZA92RNCuvLWov+euVvqcHl+3/MjUv/PXPWc
fw7mTWh/oORxNyx3vasZ29K2/8ETcMCKztxMBU3aELuMcSFrC1mZlXxbdwLXZfLu
XdcIPd3Te7VsJpXVuQMM0DY0fc6rdN2PMq5KaUkg7l4T1p8T6tIb/1MMLxwrrQFV
QklmVYDuz1ll+F4k8aqPlMK813NdFEBdSoOab6u23L64hmmy+MImDol0FLfUYFKn
N309FzTVwccvokYV9Epgtf+chm6/Jrzg5pvdZpWYACOsns7pLojoIpSGCA+n+Kch
JfUCAwEAAaOBgjB/MB0GA1UdDgQWBBRCooew0YSDNXw0SMfQcnM1GGqieTAfBgNV
HSMEGDAWgBRCooew0YSDNXw0SMfQcnM1GGqieTAPBgNVHRMBAf8EBTADAQH/MCwG
A1UdEQQlMCOCCb+6eVByb7qDF0V5ZUF1cmFzMyBNaWNyb3NlcnZpY2VzMA0GCSqG
SIb3DQEBCwUAA4ICAQBZozh3NVH5YHvncNDLYHNkKsUPVLuqEzL6uqp83+5lNGw9
XYCah0l0fq3bS/0U3YH8veOb+9AhEoX/p8rrb47JDkFYQVimTQcYM3/AMRf4DeJt
qioiGitNZ18iIy3h1xIDbOz8LuUHFKh6ACYSZxjIvy7xEJjTMFOOHz6T/6x01W20
s5YiGqA2/j+tMLidGnAJVR7KkwlywyKuereNKKYEjBjiJ18/95Va58DHamlJK+Z0
T5E0WXDS/ftXBc0mT+CXxHoYclhB3DVztIp/rgn+EeR0BEQqn1+t6fN7YcxjJT9K
bfuDpdR+YOzb7g1Kzd7GA+KeI0WXD5NpHIU5gyg7ujkEHVOizVIEwKCTjshlVkeQ
30qT5fbsL2NWPSM3YN8tlHpaN2jhh6qC++eIc5FQTSTc2cQ2rUyie6KsnFq8ZzK8
qijz+X8iUvJLTYmHBAe61t+mRhChGK9w8QSggR1bQHCG4xGFaKo9V2UJ80DSvlyV
S6FQUEuJzvY/MKDt0rPg2TD/MfXXe/diD82GQNLlvtKiN07fAwstaDqmRCrlRb1k
RuOYngw5wdUSZ8/sDutwVqHLvTo8EWQG0FsO1SzR+CkLDfI5m0jP1DI6volOxhtn
UpQD0ZGg+jwvwEvKvngsP0W36faZC0fXiiE80cvW3qHElx3ncVeKBhncjw==
-----END CERTIFICATE-----";
            // Uses the embedded certificate's RSA key; the result is encoded the same way as in
            // ValidateWithProduct so both checks compare alike.
            var pubKey = new X509Certificate2(Encoding.ASCII.GetBytes(rawCertPub)).GetRSAPublicKey();
            return source.Signature(Convert.ToBase64String(pubKey.ExportSubjectPublicKeyInfo()));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Version GetProductVersion(this License source)
        {
            // Each part that is missing or not a number falls back to 0, so an empty license reads
            // as version 0.0.0.
            return new Version(int.TryParse(source.AdditionalAttributes.Get(MajorEyeVersionPropertyName), out var major) ? major : default,
                int.TryParse(source.AdditionalAttributes.Get(MinorEyeVersionPropertyName), out var minor) ? minor : default,
                int.TryParse(source.AdditionalAttributes.Get(BuildEyeVersionPropertyName), out var build) ? build : default);
        }   
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetCustomerName(this License source)
        {
            // Returns null when the attribute is absent.
            return source.AdditionalAttributes.Get(LicenseKeySeven);
        }     
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this License source)
        {
            // Stored as UTC ticks; a missing value gives 0 ticks, that is 0001-01-01 UTC, which is
            // already in the past.
            var expiresAtOffsetTicks = long.TryParse(source.AdditionalAttributes.Get(LicenseKeySix), out var offsetTicks) ? offsetTicks : 0;
            return new DateTimeOffset(expiresAtOffsetTicks, TimeSpan.Zero);
        }        
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DateTimeOffset GetExpirationDate(this ILicenseBuilder source)
        {
            string? expiresAtValue = null;
            // The builder exposes its attributes only through this callback, so the value is
            // captured into a local.
            source.WithAdditionalAttributes(attributes => expiresAtValue = attributes.Get(LicenseKeySix));
            var expiresAtOffsetTicks = long.TryParse(expiresAtValue, out var offsetTicks) ? offsetTicks : 0;
            return new DateTimeOffset(expiresAtOffsetTicks, TimeSpan.Zero);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this License source)
        {
            var licenseTypeValue = source.AdditionalAttributes.Get(LicenseKeyFive);
            // A missing or non-numeric value falls back to Standard; any other number is cast
            // without a range check.
            return int.TryParse(licenseTypeValue, out var parsedLicenseType) ? (EyeLicenseType)parsedLicenseType : EyeLicenseType.Standard;
        }        
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EyeLicenseType GetLicenseType(this ILicenseBuilder source)
        {
            string? licenseTypeValue = null;
            source.WithAdditionalAttributes(attributes => licenseTypeValue = attributes.Get(LicenseKeyFive));
            return int.TryParse(licenseTypeValue, out var parsedLicenseType) ? (EyeLicenseType)parsedLicenseType : EyeLicenseType.Standard;
        }        
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IReadOnlyDictionary<string, string> GetFeatures(this License source)
        {
            // Returns every attribute, including version, expiry and hwid entries, not only
            // feature flags.
            return source.AdditionalAttributes.GetAll().ToImmutableDictionary();
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetQuantity(this License source)
        {
            // Defaults to 0 when absent.
            return int.TryParse(source.AdditionalAttributes.Get(LicenseKeyEight), out var proDays) ? proDays : 0;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetMaxUsers(this License source)
        {
            // Defaults to 1 when absent. SetMinimumVersion also writes this key with the major
            // version, so the two settings overlap.
            return int.TryParse(source.AdditionalAttributes.Get(LicenseKeyOne), out var val) ? val : 1;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string GetProductId(this License source)
        {
            // Shares its key with the hwid token claim, and an absent value becomes an empty
            // string.
            return source.AdditionalAttributes.Get(JwtExtensions.HwidClaimName) ?? string.Empty;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static ILicenseBuilder SetProductId(this ILicenseBuilder source, string hw)
        {
            return source.WithAdditionalAttributes(new Dictionary<string, string>
            {
                [JwtExtensions.HwidClaimName] = hw
            });
        }
        
        public static string GetFeature(this License source, string key)
        {
            // Expects a base64 UTF-8 value; a missing key or a non-base64 value makes
            // FromBase64String throw.
            return Encoding.UTF8.GetString(Convert.FromBase64String(source.AdditionalAttributes.Get(key)));
        }

        public static ILicenseBuilder SetLicenseType(this ILicenseBuilder builder, EyeLicenseType licenseType)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string>
            {
                [LicenseKeyFive] = ((int) licenseType).ToString()
            });
        }
        
        public static ILicenseBuilder SetProductVersion(this ILicenseBuilder builder, Version version)
        {
            // Only Major, Minor and Build are stored, so any Revision is dropped. A Version built
            // with two parts has Build -1, and that -1 is what gets stored.
            return builder.WithAdditionalAttributes(new Dictionary<string, string>
            {
                [MajorEyeVersionPropertyName] = version.Major.ToString(),
                [MinorEyeVersionPropertyName] = version.Minor.ToString(),
                [BuildEyeVersionPropertyName] = version.Build.ToString()
            });
        }
        
        public static ILicenseBuilder SetQuantity(this ILicenseBuilder builder, int proDays)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string>
            {
                [LicenseKeyEight] = proDays.ToString()
            });
        }
        
        public static ILicenseBuilder SetMinimumVersion(this ILicenseBuilder builder, Version version)
        {
            return builder.WithAdditionalAttributes(new Dictionary<string, string>
            {
                [LicenseKeyOne] = version.Major.ToString(),
                [LicenseKeyTwo] = version.Minor.ToString(),
                [LicenseKeyThree] = version.Build.ToString(),
                [LicenseKeyFour] = version.Revision.ToString()
            });
        }
        
        public static ILicenseBuilder SetExpiration(this ILicenseBuilder builder, DateTimeOffset eyeExpiresAt)
        {
            // UtcTicks normalises the offset, so 12:00 at +02:00 is stored as 10:00 UTC.
            return builder.WithAdditionalAttributes(new Dictionary<string, string>
            {
                [LicenseKeySix] = eyeExpiresAt.UtcTicks.ToString()
            });
        }
    }
}
