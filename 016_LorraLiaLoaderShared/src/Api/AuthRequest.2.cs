/*
 * Carries a username and password hash as one serializable record for an authentication call.
 */
namespace LorraLia.Loader.Shared.Api;

using System;
using JetBrains.Annotations;

[PublicAPI]
[Serializable]
public sealed record AuthRequest
{
    public required string Username { get; set; }
    
    public required string PasswordHash { get; set; }
}
