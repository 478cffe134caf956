/*
 * Carries login fields as a mutable record; record equality compares every property, and
 * ApplicationInstanceId stays Guid.Empty unless set.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed record ClientLoginRequest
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
