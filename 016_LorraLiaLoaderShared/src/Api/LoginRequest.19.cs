using System;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Login data the client sends; the password goes only as a hash.
    /// </summary>
    [Serializable]
    public sealed record LoginRequest
    {
        public string Username { get; set; }
        public string PasswordHash { get; set; }
        public string ClientVersion { get; set; }
        public string UserIp { get; set; }
        public string MachineName { get; set; }
        public string EnvironmentInfo { get; set; }
        /// <summary>
        /// Identifies one running copy of the client.
        /// </summary>
        public Guid ApplicationInstanceId { get; set; }
    }
}
