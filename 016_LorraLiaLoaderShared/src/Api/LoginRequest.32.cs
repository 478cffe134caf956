using System;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Login data that the loader sends to the server.
    /// </summary>
    public sealed record LoginRequest
    {
        public string Username { get; set; }
        public string PasswordHash { get; set; }
        public string ClientVersion { get; set; }
        public string UserIp { get; set; }
        public string MachineName { get; set; }
        public string EnvironmentInfo { get; set; }
        /// <summary>
        /// Guid is a value type, so this stays Guid.Empty when the sender never sets it.
        /// </summary>
        public Guid ApplicationInstanceId { get; set; }
    }
}
