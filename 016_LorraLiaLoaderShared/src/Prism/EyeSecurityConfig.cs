using System;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using TordaLor.Modularity;

namespace LorraLia.Loader.Shared.Prism
{
    public sealed class EyeSecurityConfig : IPoeEyeConfigVersioned
    {
        /// <summary>
        /// Licence dates are written in this format, in UTC.
        /// </summary>
        public static readonly string DefaultDateFormat = "yyyy-MM-dd-HH-mm-ss-fffff";

        /// <summary>
        /// Licences are issued per major version of this library; a licence without a version
        /// counts as issued for this major.minor version.
        /// </summary>
        public static readonly int VersionDefault = typeof(EyeSecurityConfig).Assembly.GetName().Version!.Major;
        public static readonly string VersionDefaultString = typeof(EyeSecurityConfig).Assembly.GetName().Version!.ToString(2);

        public static readonly string DefaultPublicKey =
            @"<PublicKey><Modulus>PUBLIC_KEY_MODULUS_PLACEHOLDER</Modulus><Exponent>AQAB</Exponent></PublicKey>";

        /// <summary>
        /// Settings object versioned through Version; TokenTTL sets how long issued tokens live.
        /// </summary>
        public string PublicKey { get; set; }
        public TimeSpan TokenTTL { get; set; }

        public int Version { get; set; }
    }
}
