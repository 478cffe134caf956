/*
 * Plain data records exchanged between client and server for login, credentials and content
 * requests. Every string property starts as an empty string rather than null, while ServerVersion
 * and ApplicationInstanceId start at their type defaults: null and Guid.Empty.
 */
using System;
using System.Security;
using System.Runtime.CompilerServices;

namespace LorraLia.Loader.Shared.Api
{
    public sealed record LoginRequest
    {
        public string Username { get; set; } = "";

        public string PasswordHash { get; set; } = "";

        public string ClientVersion { get; set; } = "";

        public string UserIp { get; set; } = "";

        public string MachineName { get; set; } = "";

        public string EnvironmentInfo { get; set; } = "";

        public global::System.Guid ApplicationInstanceId { get; set; }
    }

    public sealed record LoginResponse
    {
        public global::System.Version ServerVersion { get; set; }

        public string License { get; set; } = "";

        public string Token { get; set; } = "";

        /// <summary>
        /// Starts as an empty dictionary, so a response that carries no keys still yields an empty
        /// map to enumerate unless a caller assigns null.
        /// </summary>
        public global::System.Collections.Generic.IDictionary<string, string> AssemblyKeyByName { get; set; } = new global::System.Collections.Generic.Dictionary<string, string>();
    }

    public sealed record Credentials
    {
        public string Username { get; set; } = "";

        public string PasswordHash { get; set; } = "";
    }

    public sealed record ContentRequest
    {
        public string Username { get; set; } = "";

        public string ClientVersion { get; set; } = "";

        public string Content { get; set; } = "";
    }

    public sealed record ItemIdentifier
    {
        public string Id { get; set; } = "";
    }
}
