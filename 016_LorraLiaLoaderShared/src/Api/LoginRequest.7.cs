using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed record LoginRequest
    {
        public string Username { get; set; }
        
        /// <summary>
        /// Carries a hash, not the plain password; both sides must agree on the hashing.
        /// </summary>
        public string PasswordHash { get; set; }
        
        public string ClientVersion { get; set; }
        
        public string UserIp { get; set; }
        
        public string MachineName { get; set; }
        
        public string EnvironmentInfo { get; set; }
        
        /// <summary>
        /// Identifies one running instance, separate from the user and the machine.
        /// </summary>
        public Guid ApplicationInstanceId { get; set; }
    }
}
