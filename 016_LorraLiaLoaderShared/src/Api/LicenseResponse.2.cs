/*
 * Reply to a license request: the server version, the license text, a token, and per-assembly keys
 * looked up by assembly name.
 */
using System;
using System.Collections.Generic;
using PropertyChanged;

namespace LorraLia.Loader.Shared.Api
{
    public sealed record LicenseResponse
    {
        public System.Version ServerVersion { get; set; }
        public string License { get; set; }
        public string Token { get; set; }
        public IDictionary<string,string> AssemblyKeyByName { get; set; }
    }
}
