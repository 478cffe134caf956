/*
 * Holds a server version, license and token strings, and a name-to-key map initialised empty
 * rather than null.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api;

public sealed record LicenseResponse
{
    public System.Version ServerVersion { get; set; }
    
    public string License { get; set; }
    
    public string Token { get; set; }
    
    public IDictionary<string, string> AssemblyKeyByName { get; set; } = new Dictionary<string, string>();
}
