using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Server reply to a login, carrying the license text, a token and assembly keys by assembly
    /// name.
    /// </summary>
    [Serializable]
    public sealed record LicenseResponse
    {
        public Version ServerVersion { get; set; }

        public string License { get; set; }

        public string Token { get; set; }

        public IDictionary<string, string> AssemblyKeyByName { get; set; }
    }
}
