using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// The server's answer to a login, holding the license and the token.
    /// </summary>
    public sealed record LicenseResponse
    {
        public Version ServerVersion { get; set; }
        public string License { get; set; }
        public string Token { get; set; }
        /// <summary>
        /// Record equality compares this dictionary by reference, so equal contents in separate
        /// dictionaries are unequal.
        /// </summary>
        public IDictionary<string, string> AssemblyKeyByName { get; set; }
    }
}
