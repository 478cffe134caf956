/*
 * Carries six login strings plus an application instance Guid, compared field by field for
 * equality and hashed with the 17/31 scheme. ToString masks the password hash, and Clone makes a
 * shallow copy. Equality, hashing and ToString all cover the same seven fields, so a property
 * added to the class needs adding to all three to keep equal objects hashing alike.
 */
using System;
using System.Runtime.CompilerServices;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class LoginRequest : IEquatable<LoginRequest>
    {
        public string Username
        {
            get;
            set;
        }
        public string PasswordHash
        {
            get;
            set;
        }
        public string ClientVersion
        {
            get;
            set;
        }
        public string UserIp
        {
            get;
            set;
        }
        public string MachineName
        {
            get;
            set;
        }
        public string EnvironmentInfo
        {
            get;
            set;
        }
        /// <summary>
        /// Guid is a value type, so this property defaults to Guid.Empty rather than null when
        /// unset.
        /// </summary>
        public System.Guid ApplicationInstanceId
        {
            get;
            set;
        }

        public override string ToString()
        {
            // Every field appears in the output; the PasswordHash value is masked so logging
            // this object does not log the hash.
            return $"{{ {nameof(Username)} = {this.Username}, {nameof(PasswordHash)} = ***, {nameof(ClientVersion)} = {this.ClientVersion}, {nameof(UserIp)} = {this.UserIp}, {nameof(MachineName)} = {this.MachineName}, {nameof(EnvironmentInfo)} = {this.EnvironmentInfo}, {nameof(ApplicationInstanceId)} = {this.ApplicationInstanceId} }}";
        }
        
        public static bool operator !=(LoginRequest left, LoginRequest right)
        {
            return !(left == right);
        }
        
        /// <summary>
        /// The same reference or two nulls are equal and exactly one null is unequal; other pairs
        /// reach the typed Equals through object.Equals.
        /// </summary>
        public static bool operator ==(LoginRequest left, LoginRequest right)
        {
            if (ReferenceEquals(left, right))
                return true;
            if (left is null || right is null)
                return false;
            return Equals(left, right);
        }
        
        public override int GetHashCode()
        {
            int result = 17;
            // A null string property contributes 0, matching Equals, which accepts nulls.
            result = unchecked(31 * result + (this.Username?.GetHashCode() ?? 0));
            result = unchecked(31 * result + (this.PasswordHash?.GetHashCode() ?? 0));
            result = unchecked(31 * result + (this.ClientVersion?.GetHashCode() ?? 0));
            result = unchecked(31 * result + (this.UserIp?.GetHashCode() ?? 0));
            result = unchecked(31 * result + (this.MachineName?.GetHashCode() ?? 0));
            result = unchecked(31 * result + (this.EnvironmentInfo?.GetHashCode() ?? 0));
            // No null guard is needed here because a Guid is never null.
            result = unchecked(31 * result + this.ApplicationInstanceId.GetHashCode());
            return result;
        }
        
        public override bool Equals(object obj)
        {
            return obj is LoginRequest other && Equals(other);
        }
        
        public bool Equals(LoginRequest other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Every string comparison is ordinal and treats two nulls as equal; the Guid
            // comparison is by value, so two separately built requests with identical data compare
            // equal.
            return Username == other.Username 
                && PasswordHash == other.PasswordHash 
                && ClientVersion == other.ClientVersion 
                && UserIp == other.UserIp 
                && MachineName == other.MachineName 
                && EnvironmentInfo == other.EnvironmentInfo 
                && ApplicationInstanceId == other.ApplicationInstanceId;
        }
        
        /// <summary>
        /// A shallow copy is complete for this class: the strings are immutable and the Guid is
        /// copied by value.
        /// </summary>
        public LoginRequest Clone()
        {
            return (LoginRequest) MemberwiseClone();
        }
    }
}
