namespace LorraLia.Loader.Shared.Api
{
    using System;

    /// <summary>
    /// Carries a password hash, never the plain password; the field is filled and sent as given.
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
        public Guid ApplicationInstanceId { get; set; }
    }
}
