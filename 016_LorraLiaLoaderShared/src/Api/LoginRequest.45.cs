/*
 * Carries a login attempt: username, password hash, client version, user IP, machine name,
 * environment text and an application instance GUID. The strings start null despite their
 * non-nullable types until set.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Request structure passed to host from loader
    /// </summary>
    public sealed record LoginRequest
    {
        public string Username { get; set; } = default!;
        public string PasswordHash { get; set; } = default!;
        public string ClientVersion { get; set; } = default!;
        public string UserIp { get; set; } = default!;
        public string MachineName { get; set; } = default!;
        public string EnvironmentInfo { get; set; } = default!;
        public Guid ApplicationInstanceId { get; set; }
    }
}
