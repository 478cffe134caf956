/*
 * Username and password-hash pair, compared by value across both properties.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed record AuthCredentials : IEquatable<AuthCredentials>
    {
        public string Username { get; set; }
    
        public string PasswordHash { get; set; }
    }
}
