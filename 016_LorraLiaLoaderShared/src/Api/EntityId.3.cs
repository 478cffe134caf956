/*
 * Record wrapping one string identifier, so two instances compare equal by value.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed record EntityId : IEquatable<EntityId>
    {
        public string Id { get; set; }
    }
}
