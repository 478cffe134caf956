using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Login message sent to the licensing server. Equality compares every field by value,
    /// including the password hash and the instance id.
    /// </summary>
    public sealed class LoginRequest : IEquatable<LoginRequest>
    {
        /// <summary>
        /// Username
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Password hash
        /// </summary>
        public string PasswordHash { get; set; }

        /// <summary>
        /// Version of the client
        /// </summary>
        public string ClientVersion { get; set; }

        /// <summary>
        /// IP of the user
        /// </summary>
        public string UserIp { get; set; }

        /// <summary>
        /// Name of the machine used to run the code
        /// </summary>
        public string MachineName { get; set; }

        /// <summary>
        /// Information about environment (OS Details, Machine Locale, etc)
        /// Will be appended to the server's logs in case of errors
        /// </summary>
        public string EnvironmentInfo { get; set; }

        /// <summary>
        /// Unique identifier of the current application instance
        /// Will be used to determine if there was an attempt to launch multiple instances of LorraLia in the same time
        /// </summary>
        public Guid ApplicationInstanceId { get; set; }

        /// <summary>
        /// The password hash is masked so that the message can be logged. ApplicationInstanceId is
        /// left out of this text even though it is part of equality.
        /// </summary>
        public override string ToString()
        {
            return
                $"{nameof(Username)}: {Username}, {nameof(PasswordHash)}: ***, {nameof(ClientVersion)}: {ClientVersion}, {nameof(UserIp)}: {UserIp}, {nameof(MachineName)}: {MachineName}, {nameof(EnvironmentInfo)}: {EnvironmentInfo}";
        }

        /// <summary>
        /// The static Equals call treats two nulls as equal and a single null as unequal before it
        /// calls the typed Equals.
        /// </summary>
        public static bool operator !=(LoginRequest left, LoginRequest right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(LoginRequest left, LoginRequest right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            // Overflow is expected in this hash mix, and unchecked keeps it from throwing. Each
            // step multiplies by the prime 397 and then XORs in the next field. Null fields count
            // as 0.
            unchecked
            {
                var result = Username != null ? Username.GetHashCode() : 0;
                result = (result * 397) ^ (PasswordHash != null ? PasswordHash.GetHashCode() : 0);
                result = (result * 397) ^ (ClientVersion != null ? ClientVersion.GetHashCode() : 0);
                result = (result * 397) ^ (UserIp != null ? UserIp.GetHashCode() : 0);
                result = (result * 397) ^ (MachineName != null ? MachineName.GetHashCode() : 0);
                result = (result * 397) ^ (EnvironmentInfo != null ? EnvironmentInfo.GetHashCode() : 0);
                result = (result * 397) ^ ApplicationInstanceId.GetHashCode();
                return result;
            }
        }

        public override bool Equals(object obj)
        {
            // The match is exact on type. Because the class is sealed, there are no subclasses to
            // consider.
            return ReferenceEquals(this, obj) || obj is LoginRequest other && Equals(other);
        }

        public bool Equals(LoginRequest other)
        {
            // String fields use ordinal, case-sensitive comparison. Two null fields compare as
            // equal.
            return !(other is null) &&
                   Username == other.Username &&
                   PasswordHash == other.PasswordHash &&
                   ClientVersion == other.ClientVersion &&
                   UserIp == other.UserIp &&
                   MachineName == other.MachineName &&
                   EnvironmentInfo == other.EnvironmentInfo &&
                   ApplicationInstanceId == other.ApplicationInstanceId;
        }
    }

    /// <summary>
    /// Server reply to a login. It carries the signed license, the token and per-assembly keys.
    /// </summary>
    public sealed class LicenseResponse : IEquatable<LicenseResponse>
    {
        /// <summary>
        /// Version of the server
        /// </summary>
        public Version ServerVersion { get; set; }

        /// <summary>
        /// XML License
        /// </summary>
        public string License { get; set; }

        /// <summary>
        /// JWT License Token
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// Key that should be used to sign assemblies
        /// </summary>
        public IDictionary<string, string> AssemblyKeyByName { get; set; }

        /// <summary>
        /// The token is masked in this text, but the license XML is printed in full.
        /// </summary>
        public override string ToString()
        {
            return
                $"{nameof(ServerVersion)}: {ServerVersion}, {nameof(License)}: {License}, {nameof(Token)}: ***";
        }

        public static bool operator !=(LicenseResponse left, LicenseResponse right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(LicenseResponse left, LicenseResponse right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // AssemblyKeyByName is left out of both the hash and equality. Replies that differ
                // only in their keys therefore compare as equal.
                var result = ServerVersion != null ? ServerVersion.GetHashCode() : 0;
                result = (result * 397) ^ (License != null ? License.GetHashCode() : 0);
                result = (result * 397) ^ (Token != null ? Token.GetHashCode() : 0);
                return result;
            }
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is LicenseResponse other && Equals(other);
        }

        public bool Equals(LicenseResponse other)
        {
            // ServerVersion uses the Version equality operator, which compares the components by
            // value and handles null.
            return !(other is null) &&
                   ServerVersion == other.ServerVersion &&
                   License == other.License &&
                   Token == other.Token;
        }
    }

    /// <summary>
    /// Login message that carries only the credentials. Equality and the hash cover both fields.
    /// </summary>
    public sealed class PasswordLoginRequest : IEquatable<PasswordLoginRequest>
    {
        /// <summary>
        /// Username
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Password hash
        /// </summary>
        public string PasswordHash { get; set; }

        /// <summary>
        /// The password hash is masked here in the same way as in LoginRequest.
        /// </summary>
        public override string ToString()
        {
            return
                $"{nameof(Username)}: {Username}, {nameof(PasswordHash)}: ***";
        }

        public static bool operator !=(PasswordLoginRequest left, PasswordLoginRequest right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(PasswordLoginRequest left, PasswordLoginRequest right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var result = Username != null ? Username.GetHashCode() : 0;
                result = (result * 397) ^ (PasswordHash != null ? PasswordHash.GetHashCode() : 0);
                return result;
            }
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is PasswordLoginRequest other && Equals(other);
        }

        public bool Equals(PasswordLoginRequest other)
        {
            return !(other is null) &&
                   Username == other.Username &&
                   PasswordHash == other.PasswordHash;
        }
    }

    /// <summary>
    /// Report message. Equality and the hash cover all three fields.
    /// </summary>
    public sealed class ReportRequest : IEquatable<ReportRequest>
    {
        /// <summary>
        /// Username
        /// </summary>

        public string Username { get; set; }

        /// <summary>
        /// Version of the client
        /// </summary>
        public string ClientVersion { get; set; }

        /// <summary>
        /// Free-form report text. It appears in full in ToString.
        /// </summary>
        public string Content { get; set; }

        public override string ToString()
        {
            return $"{nameof(Username)} : {Username}, {nameof(ClientVersion)} : {ClientVersion}, {nameof(Content)} : {Content}";
        }

        public static bool operator !=(ReportRequest left, ReportRequest right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(ReportRequest left, ReportRequest right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var result = Username != null ? Username.GetHashCode() : 0;
                result = (result * 397) ^ (ClientVersion != null ? ClientVersion.GetHashCode() : 0);
                result = (result * 397) ^ (Content != null ? Content.GetHashCode() : 0);
                return result;
            }
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is ReportRequest other && Equals(other);
        }

        public bool Equals(ReportRequest other)
        {
            return !(other is null) && Username == other.Username && ClientVersion == other.ClientVersion && Content == other.Content;
        }
    }

    /// <summary>
    /// Wraps a single string id. Equality and the hash depend only on Id, using ordinal comparison,
    /// and a null Id hashes to 0.
    /// </summary>
    public sealed class EntityIdentifier : IEquatable<EntityIdentifier>
    {
        /// <summary>
        /// Unique identifier of the data
        /// </summary>
        public string Id { get; set; }

        public override string ToString()
        {
            return $"{nameof(Id)}: {Id}";
        }

        public static bool operator !=(EntityIdentifier left, EntityIdentifier right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(EntityIdentifier left, EntityIdentifier right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            return Id != null ? Id.GetHashCode() : 0;
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is EntityIdentifier other && Equals(other);
        }

        public bool Equals(EntityIdentifier other)
        {
            return !(other is null) && Id == other.Id;
        }
    }
}
