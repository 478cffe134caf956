/*
 * Record of the fields a client sends to log in, plus an instance Guid. Each string property
 * starts as null despite its non-null type, so the caller must set every one.
 */
using System;
using Google.Protobuf;
namespace LorraLia.Loader.Shared.Api
{
    public sealed record ClientLoginRequest : IEquatable<ClientLoginRequest>
    {
        public string Username { get; set; } = default!;
        public string PasswordHash { get; set; } = default!;
        public string ClientVersion { get; set; } = default!;
        public string UserIp { get; set; } = default!;
        public string MachineName { get; set; } = default!;
        public string EnvironmentInfo { get; set; } = default!;
        
        public Guid ApplicationInstanceId { get; set; }
    }
}
