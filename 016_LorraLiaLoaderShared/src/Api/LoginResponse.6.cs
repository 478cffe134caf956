/*
 * Result of a login, holding the server's version, a license string, a token and a dictionary
 * mapping names to key strings.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed record LoginResponse : IEquatable<LoginResponse>
    {
        public System.Version ServerVersion { get; set; }
    
        public string License { get; set; }
    
        public string Token { get; set; }
    
        public IDictionary<string, string> AssemblyKeyByName { get; set; }
    }
}
