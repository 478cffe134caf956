using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Newtonsoft.Json;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Login message sent to the server; equality and hashing cover every field except
    /// ApplicationInstanceId.
    /// </summary>
    public sealed class LoginRequest : IEquatable<LoginRequest>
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
            // The indented JSON includes PasswordHash, so logging this output exposes it.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        public static bool operator !=(LoginRequest left, LoginRequest right)
        {
            return !(left == right);
        }

        public static bool operator ==(LoginRequest left, LoginRequest right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            // Hash is built from the same six fields Equals compares, keeping equal requests in
            // the same hash bucket.
            return $"{Username}|{PasswordHash}|{ClientVersion}|{UserIp}|{MachineName}|{EnvironmentInfo}".GetHashCode();
        }

        public override bool Equals(Object obj)
        {
            return Equals(obj as LoginRequest);
        }

        /// <summary>
        /// With other null every comparison is against null, so a request whose six fields are all
        /// null still compares equal to null.
        /// </summary>
        public bool Equals(LoginRequest other)
        {
            return string.Equals(Username, other?.Username) && string.Equals(PasswordHash, other?.PasswordHash) && string.Equals(ClientVersion, other?.ClientVersion) && string.Equals(UserIp, other?.UserIp) && string.Equals(MachineName, other?.MachineName) && string.Equals(EnvironmentInfo, other?.EnvironmentInfo);
        }

        public LoginRequest Clone()
        {
            // Shallow copy; all fields are strings or a Guid, so the copy shares no mutable state.
            return (LoginRequest)this.MemberwiseClone();
        }
    }
}
