/*
 * Holds a server's reply to authentication: its version, license string, session token and
 * assembly keys by name.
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
