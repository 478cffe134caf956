#pragma warning disable 8618

using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Login payload; username and password hash default to a placeholder anonymous value when
    /// unset.
    /// </summary>
    public sealed record LoginRequest
    {
        public string Username { get; set; } = "Anonymouse";

        public string PasswordHash { get; set; } = "Anonymouse";

        public string ClientVersion { get; set; } = default!;

        public string UserIp { get; set; }

        public string MachineName { get; set; } = default!;

        public string EnvironmentInfo { get; set; } = default!;

        public Guid ApplicationInstanceId { get; set; }
    }

    public sealed record LicenseResponse
    {
        /// <summary>
        /// The version the server reports in its reply.
        /// </summary>
        public Version ServerVersion { get; set; } = default!;

        public string License { get; set; }

        /// <summary>
        /// Can be null when no token is issued.
        /// </summary>
        public string? Token { get; set; } = default!;

        /// <summary>
        /// Can be null when the reply carries no assembly keys.
        /// </summary>
        public IDictionary<string, string>? AssemblyKeyByName { get; set; }
    }

    public sealed record CredentialsRequest
    {
        public string Username { get; set; } = default!;

        public string PasswordHash { get; set; } = default!;
    }

    public sealed record ContentRequest
    {
        public string Username { get; set; } = default!;

        public string ClientVersion { get; set; } = default!;

        public string Content { get; set; }
    }

    public sealed record EntityId
    {
        public string Id { get; set; }
    }
}
