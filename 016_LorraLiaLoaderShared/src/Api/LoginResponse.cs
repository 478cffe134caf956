/*
 * Carries the server's login reply: version, license text, token and a map from assembly name to
 * key. The map starts empty rather than null.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Api;

[PublicAPI]
public sealed record LoginResponse
{
    public Version ServerVersion { get; set; }
        
    public string License { get; set; }
        
    public string Token { get; set; }
        
    public IDictionary<string, string> AssemblyKeyByName { get; set; } = new Dictionary<string, string>();
}
