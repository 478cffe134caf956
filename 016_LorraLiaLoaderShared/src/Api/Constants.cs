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
        
        /// <summary>
        /// A value type, so an unset id reads as Guid.Empty rather than null.
        /// </summary>
        public Guid ApplicationInstanceId { get; set; }

        /// <summary>
        /// PasswordHash is left out of this text, so logging a request never prints it.
        /// </summary>
        public override string ToString()
        {
            return $"LoginRequest({nameof(Username)}: {Username}, " +
                   $"{nameof(ClientVersion)}: {ClientVersion}, " +
                   $"{nameof(UserIp)}: {UserIp}, " +
                   $"{nameof(EnvironmentInfo)}: {EnvironmentInfo}, " +
                   $"{nameof(ApplicationInstanceId)}: {ApplicationInstanceId}, " +
                   $"{nameof(MachineName)}: {MachineName})";
        }
    }
    
    public sealed record LicenseResponse
    {
        public Version ServerVersion { get; set; }
        
        public string License { get; set; }
        
        public string Token { get; set; }
        
        public IDictionary<string, string> AssemblyKeyByName { get; set; }
        
        /// <summary>
        /// Token is left out of this text, while ServerVersion and License are printed.
        /// </summary>
        public override string ToString()
        {
            return $"LicenseResponse({nameof(ServerVersion)}: {ServerVersion}, " +
                   $"{nameof(License)}: {License}, " +
                   $"{nameof(AssemblyKeyByName)}: {AssemblyKeyByName})";
        }
    }
    
    public sealed record PasswordCredentials
    {
        public string Username { get; set; }
        
        public string PasswordHash { get; set; }

        /// <summary>
        /// Only Username is printed, so PasswordHash stays out of logs.
        /// </summary>
        public override string ToString()
        {
            return $"PasswordCredentials({nameof(Username)}: {Username})";
        }
    }
    
    public sealed record ContentRequest
    {
        public string Username { get; set; }
        public string ClientVersion { get; set; }
        public string Content { get; set; }

        public override string ToString()
        {
            // Null properties are written as empty text by the interpolation, so the output does
            // not tell null apart from an empty string.
            return $"ContentRequest({nameof(Username)}: {Username}, {nameof(ClientVersion)}: {ClientVersion}, {nameof(Content)}: {Content})";
        }
    }

    public sealed record ItemIdentity
    {
        public string Id { get; set; }

        public override string ToString()
        {
            // A null Id prints as ItemIdentity(Id: ) with nothing after the colon.
            return $"ItemIdentity({nameof(Id)}: {Id})";
        }
    }
}
