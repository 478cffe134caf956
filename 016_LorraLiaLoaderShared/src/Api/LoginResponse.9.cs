/*
 * Login reply record with the server version, license text, a token, and a string map keyed by
 * assembly name.
 */
using System.Collections.Generic;
using TordaLor.Utilities;

namespace LorraLia.Loader.Shared.Api
{
    public sealed record LoginResponse
    {
        public System.Version ServerVersion { get; set; }
        
        public string License { get; set; }
        
        public string Token { get; set; }

        public IDictionary<string, string> AssemblyKeyByName { get; set; }
    }
}
