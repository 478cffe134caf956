using System;
using System.Collections.Generic;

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
    
    public sealed record LoginResponse
    {
        public Version ServerVersion { get; set; }
        public string License { get; set; }
        public string Token { get; set; }
        public IDictionary<string, string> AssemblyKeyByName { get; set; }
    }
}
