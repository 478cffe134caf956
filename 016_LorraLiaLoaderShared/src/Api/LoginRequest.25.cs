/*
 * Describes one login attempt: user, password hash, client version, IP, machine name, environment
 * text and an instance Guid. ToString names only the user, client version and machine, so the hash
 * and IP stay out of its text.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed record LoginRequest
    {
        public string Username { get; set; }
    
        public string PasswordHash { get; set; }
        
        public string ClientVersion { get; set; }
        
        public string UserIp { get; set; }
        
        public string MachineName { get; set; }
        
        public string EnvironmentInfo { get; set; }
        
        public Guid ApplicationInstanceId { get; set; }

        public override string ToString()
        {
            return $"{nameof(Username)}: {Username}, {nameof(ClientVersion)}: {ClientVersion}, {nameof(MachineName)}: {MachineName}";
        }
    }
}
