/*
 * Record pairing a username and client version with a content string; all three are null until
 * assigned.
 */
using System;
using Google.Protobuf;
using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Api
{
    public sealed record ContentRequest : IEquatable<ContentRequest>
    {
        public string Username { get; set; } = default!;
        public string ClientVersion { get; set; } = default!;
        public string Content { get; set; } = default!;
    }
}
