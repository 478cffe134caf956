/*
 * Record wrapping a single Id string, which callers must set before use.
 */
using System;
using Google.Protobuf;
using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Api
{
    public sealed record IdentifierDto : IEquatable<IdentifierDto>
    {
        [NotNull]
        public string Id { get; set; } = default!;
    }
}
