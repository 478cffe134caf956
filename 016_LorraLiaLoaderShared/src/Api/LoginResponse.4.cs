/*
 * Login reply carrying server version, license text, a token and string keys looked up by assembly
 * name.
 */
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api;

public sealed record LoginResponse
{
    public Version ServerVersion { get; set; }

    public string License { get; set; }

    public string Token { get; set; }

    public IDictionary<string, string> AssemblyKeyByName { get; set; }
}
