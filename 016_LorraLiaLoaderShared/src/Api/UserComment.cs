/*
 * Pairs a user name with comment text, and two instances are equal when both values match.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed record UserComment : IEquatable<UserComment>
    {
        public string UserName { get; set; }
        public string Content { get; set; }
    }
}
