/*
 * Holds what a client reports about its session: user name, password hash, client version, IP,
 * machine name, environment details and an application instance id. It compares by value, prints a
 * short or long text form and makes shallow copies.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed partial class ClientSessionInfo : IEquatable<ClientSessionInfo>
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
            // When IsDebug is true the text adds UserIp, MachineName and EnvironmentInfo.
            // PasswordHash is left out of both forms.
            return IsDebug
                ? $"{nameof(Username)}: {Username}, {nameof(ClientVersion)}: {ClientVersion}, {nameof(ApplicationInstanceId)}: {ApplicationInstanceId}, {nameof(UserIp)}: {UserIp}, {nameof(MachineName)}: {MachineName}, {nameof(EnvironmentInfo)}: {EnvironmentInfo}"
                : $"{nameof(Username)}: {Username}, {nameof(ClientVersion)}: {ClientVersion}, {nameof(ApplicationInstanceId)}: {ApplicationInstanceId}";
        }

        public static bool operator !=(ClientSessionInfo left, ClientSessionInfo right)
        {
            // The two-argument Equals here is object.Equals, so null operands are handled before
            // the typed Equals runs: two nulls are equal, and one null is unequal.
            return !Equals(left, right);
        }

        public static bool operator ==(ClientSessionInfo left, ClientSessionInfo right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            // Every instance hashes to 0, which keeps hashing consistent with Equals while the
            // properties stay mutable. Hashed collections then fall back to calling Equals for
            // each lookup.
            return 0;
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is ClientSessionInfo other && Equals(other);
        }

        public bool Equals(ClientSessionInfo other)
        {
            // EnvironmentInfo is not compared, so two sessions that differ only there are equal.
            // other must not be null.
            return true
                   && Username == other.Username
                   && ClientVersion == other.ClientVersion
                   && ApplicationInstanceId == other.ApplicationInstanceId
                   && UserIp == other.UserIp
                   && MachineName == other.MachineName
                   && PasswordHash == other.PasswordHash;
        }

        public ClientSessionInfo Clone()
        {
            // Every property is a string or a Guid, so the shallow copy shares no mutable state
            // with the original.
            return (ClientSessionInfo)MemberwiseClone();
        }
    }
}
