/*
 * Record holding a username and a password hash; both are null until the caller sets them.
 */
using System;
using Google.Protobuf;
namespace LorraLia.Loader.Shared.Api
{
    public sealed record CredentialsRequest : IEquatable<CredentialsRequest>
    {
        public string Username { get; set; } = default!;
        public string PasswordHash { get; set; } = default!;
    }
}
