/*
 * Pairs a user name with message content; two instances are equal when both strings match.
 */
using System;

namespace LorraLia.Loader.Shared.Api;

public sealed record UserMessage : IEquatable<UserMessage>
{
    public string UserName { get; set; }

    public string Content { get; set; }
}
