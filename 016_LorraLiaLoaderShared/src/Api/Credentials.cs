/*
 * Holds a username and password hash as one value-equal record.
 */
using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Api;

[PublicAPI]
public sealed record Credentials
{
    public string Username { get; set; }
        
    public string PasswordHash { get; set; }
}
