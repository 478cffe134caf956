/*
 * Carries a login reply: the server's version, a license string, a token and a dictionary of key
 * strings by name.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api;

public sealed record LoginResponse
{
    public Version ServerVersion { get; set; }
    public string License { get; set; }
    public string Token { get; set; }
    public IDictionary<string, string> AssemblyKeyByName { get; set; }
}
