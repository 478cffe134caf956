/*
 * Serializable reply with the server version, an optional license and token, and a map of assembly
 * keys by assembly name.
 */
namespace LorraLia.Loader.Shared.Api;

using System;
using System.Collections.Generic;
using JetBrains.Annotations;

[PublicAPI]
[Serializable]
public sealed record LicenseResponse
{
    public required Version ServerVersion { get; set; }
    
    public string? License { get; set; }    
    
    public string? Token { get; set; }

    public IDictionary<string, string> AssemblyKeyByName { get; set; } = default!;
}
