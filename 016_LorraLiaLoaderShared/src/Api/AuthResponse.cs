/*
 * Carries a login reply: the server version, license text, token and a map from assembly name to
 * key.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api;

public sealed record AuthResponse
{
    public Version ServerVersion { get; set; }
    
    public string License { get; set; }
    
    public string Token { get; set; }
        
    public IDictionary<string, string> AssemblyKeyByName { get; set; }
}
