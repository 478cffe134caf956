using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Api;

[PublicAPI]
public sealed record ActivationResponse
{
    public Version ServerVersion { get; set; }
    
    public string License { get; set; }

    public string Token { get; set; }

    /// <summary>
    /// A reference type, so it may arrive null. Keys are assembly names.
    /// </summary>
    public IDictionary<string, string> AssemblyKeyByName { get; set; }
}
