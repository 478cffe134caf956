/*
 * Carries a message's content with the sender's username and client version, all optional strings.
 */
using System;
using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Api;

[PublicAPI]
public sealed record MessageRequest
{
    public string? Username { get; set; }
        
    /// <summary>
    /// Client Version
    /// </summary>
    public string? ClientVersion { get; set; }
        
    public string? Content { get; set; }
}
