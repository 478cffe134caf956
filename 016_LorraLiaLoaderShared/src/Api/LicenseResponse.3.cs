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
        /// Maps assembly names to their keys; it may be null when not set.
        /// </summary>
        public IDictionary<string, string> AssemblyKeyByName { get; set; }
    }
}
