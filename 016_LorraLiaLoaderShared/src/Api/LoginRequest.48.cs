using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Built only through serialization, so setters must stay public.
    /// </summary>
    [UsedImplicitly]
    public sealed record LoginRequest
    {
        public string Username { get; set; }

        /// <summary>
        /// Carries a hash of the password, not the password itself.
        /// </summary>
        public string PasswordHash { get; set; }
        
        public string ClientVersion { get; set; }

        public string UserIp { get; set; }
        
        public string MachineName { get; set; }
        
        public string EnvironmentInfo { get; set; }
    }
}
