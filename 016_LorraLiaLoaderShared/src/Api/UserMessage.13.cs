/*
 * Record pairing a user name with message content, both initialized to empty strings.
 */
using System;

namespace LorraLia.Loader.Shared.Api;

public sealed record UserMessage
{
    public String UserName { get; set; } = "";
    public String Content { get; set; } = "";
}
