/*
 * Login payload a client sends: a username and password hash, plus client version, IP, machine
 * name, environment text and an application instance id.
 */
using System;
using PropertyChanged;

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
    }
}
