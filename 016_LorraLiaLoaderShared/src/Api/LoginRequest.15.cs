/*
 * Login payload: credentials, client version, IP, machine name, environment details and an
 * application-instance Guid, all settable and compared by value.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed record LoginRequest : IEquatable<LoginRequest>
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
