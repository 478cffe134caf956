using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Equality and hashing use only Username and PasswordHash; version, IP, machine and instance
    /// id are ignored.
    /// </summary>
    public sealed class LoginRequest :  IEquatable<LoginRequest>
    {
        public string Username { get; set; }

        public string PasswordHash { get; set; }

        public string ClientVersion { get; set; }
        
        public string UserIp { get; set; }
        
        public string MachineName { get; set; }
        
        public string EnvironmentInfo { get; set; }
        
        public Guid ApplicationInstanceId { get; set; }
        
        /// <summary>
        /// Leaves PasswordHash out of the string form.
        /// </summary>
        public override string ToString()
        {
            return $"[GenerateTokenRequest Username={Username} ClientVersion={ClientVersion}]";
        }

        public static bool operator !=(LoginRequest left, LoginRequest right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Goes through object.Equals, which handles nulls on either side before calling the
        /// override.
        /// </summary>
        public static bool operator ==(LoginRequest left, LoginRequest right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = Username != null ? Username.GetHashCode() : 0;
                // Multiplying by the prime 397 before XOR makes the hash depend on field order.
                hashCode = hashCode * 397 ^ (PasswordHash != null ? PasswordHash.GetHashCode() : 0);
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is LoginRequest other && Equals(other);
        }

        public bool Equals(LoginRequest other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return string.Equals(Username, other.Username) && string.Equals(PasswordHash, other.PasswordHash);
        }

        /// <summary>
        /// Shallow copy; all fields are strings or a Guid, so the copy shares no mutable state.
        /// </summary>
        public LoginRequest Clone()
        {
            return (LoginRequest)MemberwiseClone();
        }
    }

    /// <summary>
    /// Equality uses only License and Token; ServerVersion and AssemblyKeyByName do not affect
    /// Equals or GetHashCode.
    /// </summary>
    public sealed class LicenseResponse :  IEquatable<LicenseResponse>
    {
        public Version ServerVersion { get; set; }

        public string License { get; set; }

        public string Token { get; set; }
        
        public IDictionary<string, string> AssemblyKeyByName { get; set; }

        public override string ToString()
        {
            return $"[GenerateTokenResponse License={License} ServerVersion={ServerVersion}]";
        }
        
        public static bool operator !=(LicenseResponse left, LicenseResponse right)
        {
            return !(left == right);
        }

        public static bool operator ==(LicenseResponse left, LicenseResponse right)
        {
            return Equals(left, right);
        }
        
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = License != null ? License.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (Token != null ? Token.GetHashCode() : 0);
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is LicenseResponse other && Equals(other);
        }

        public bool Equals(LicenseResponse other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return string.Equals(License, other.License) && string.Equals(Token, other.Token);
        }

        /// <summary>
        /// Shallow copy: the clone shares the same AssemblyKeyByName dictionary instance.
        /// </summary>
        public LicenseResponse Clone()
        {
            return (LicenseResponse)MemberwiseClone();
        }
    }

    /// <summary>
    /// Equal when Username and PasswordHash match, compared ordinally and case-sensitively.
    /// </summary>
    public sealed class CredentialsRequest :  IEquatable<CredentialsRequest>
    {
        public string Username { get; set; }

        public string PasswordHash { get; set; }

        /// <summary>
        /// PasswordHash is kept out of the string form.
        /// </summary>
        public override string ToString()
        {
            return $"[GenerateLicenseRequest Username={Username}]";
        }

        public static bool operator !=(CredentialsRequest left, CredentialsRequest right)
        {
            return !(left == right);
        }

        public static bool operator ==(CredentialsRequest left, CredentialsRequest right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = Username != null ? Username.GetHashCode() : 0;
                hashCode = hashCode * 397 ^ (PasswordHash != null ? PasswordHash.GetHashCode() : 0);
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is CredentialsRequest other && Equals(other);
        }

        public bool Equals(CredentialsRequest other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return string.Equals(Username, other.Username) && string.Equals(PasswordHash, other.PasswordHash);
        }

        public CredentialsRequest Clone()
        {
            return (CredentialsRequest)MemberwiseClone();
        }
    }

    /// <summary>
    /// Equality and hashing use only Username; two payloads with different Content compare equal.
    /// </summary>
    public sealed class ClientPayload : IEquatable<ClientPayload>
    {
        public string Username { get; set; }
        
        public string ClientVersion { get; set; }
        
        public string Content { get; set; }

        /// <summary>
        /// Only ClientVersion is shown; Username and Content are omitted.
        /// </summary>
        public override string ToString()
        {
            return $"[DownloadRequest ClientVersion={ClientVersion}]";
        }

        public static bool operator !=(ClientPayload left, ClientPayload right)
        {
            return !(left == right);
        }

        public static bool operator ==(ClientPayload left, ClientPayload right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            return Username != null ? Username.GetHashCode() : 0;
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is ClientPayload other && Equals(other);
        }

        public bool Equals(ClientPayload other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return string.Equals(Username, other.Username);
        }

        public ClientPayload Clone()
        {
            return (ClientPayload)MemberwiseClone();
        }
    }

    /// <summary>
    /// Equality is an ordinal comparison of Id; a null Id equals another null Id and hashes to 0.
    /// </summary>
    public sealed class ResourceId : IEquatable<ResourceId>
    {
        public string Id { get; set; }

        public override string ToString()
        {
            return $"[header={Id}]";
        }

        public static bool operator !=(ResourceId left, ResourceId right)
        {
            return !(left == right);
        }

        public static bool operator ==(ResourceId left, ResourceId right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = Id != null ? Id.GetHashCode() : 0;
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is ResourceId other && Equals(other);
        }

        public bool Equals(ResourceId other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return string.Equals(Id, other.Id);
        }

        public ResourceId Clone()
        {
            return (ResourceId)MemberwiseClone();
        }
    }
}
