using System;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using TordaLor.Modularity;

namespace LorraLia.Loader.Shared.Prism
{
    public sealed class EyeSecurityConfig : IPoeEyeConfigVersioned
    {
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
