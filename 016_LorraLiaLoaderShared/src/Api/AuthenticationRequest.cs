/*
 * Holds the sign-in data as settable record properties: user name, password hash, client version,
 * user IP, machine name, environment text and an application instance Guid.
 */
using System;
using LorraLia.Loader.Shared.Prism;
using JetBrains.Annotations;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace LorraLia.Loader.Shared.Api
{
    public sealed record AuthenticationRequest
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
