/*
 * Carries server version, license, token and per-name keys.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed record LicenseResponse
    {
        public Version ServerVersion { get; set; }

        public string License { get; set; }
        
        public string Token { get; set; }
        
        /// <summary>
        /// Record equality compares this dictionary by reference, not entries.
        /// </summary>
        public IDictionary<string, string> AssemblyKeyByName { get; set; }
    }
}
