/*
 * Record pairing a user name with content; equality compares both values.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed record ProfileMessage : IEquatable<ProfileMessage>
    {
        public string UserName { get; set; }
        public string Content { get; set; }
    }
}
