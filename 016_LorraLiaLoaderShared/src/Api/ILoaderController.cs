using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Login payload: client details sent together with the user's credentials.
    /// </summary>
    public sealed record LoginRequest
    {
        public string Username { get; set; }
        public string PasswordHash { get; set; }
        public string ClientVersion { get; set; }
        public string UserIp { get; set; }
        public string MachineName { get; set; }
        public string EnvironmentInfo { get; set; }
        public Guid ApplicationInstanceId { get; set; }
    }

    public sealed record CredentialRequest
    {
        public string Username { get; set; }
        public string PasswordHash { get; set; }
    }

    public sealed record ContentRequest
    {
        public string Username { get; set; }
        public string ClientVersion { get; set; }
        public string Content { get; set; }
    }

    /// <summary>
    /// Holds the server version, a license string, a token and an optional map of assembly keys.
    /// </summary>
    public sealed record LoginResponse
    {
        public Version ServerVersion { get; set; }
        public string License { get; set; }
        public string Token { get; set; }
        /// <summary>
        /// Null when the server sends no assembly keys; callers need to check for it.
        /// </summary>
        [CanBeNull] public IDictionary<string, string> AssemblyKeyByName { get; set; }
    }

    public sealed record IdentityRequest
    {
        public string Id { get; set; }
    }
}
