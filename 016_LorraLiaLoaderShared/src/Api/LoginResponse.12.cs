/*
 * Carries the server version, a license string, a token and a map of assembly keys by name, with
 * field-wise equality, a 17/31 hash code and a shallow Clone.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class LoginResponse : IEquatable<LoginResponse>
    {
        /// <summary>
        /// System.Version's == compares version components, so two separately parsed versions of
        /// equal value match in Equals.
        /// </summary>
        public System.Version ServerVersion
        {
            get;
            set;
        }
        public string License
        {
            get;
            set;
        }
        public string Token
        {
            get;
            set;
        }
        /// <summary>
        /// IDictionary has no == overload, so Equals and GetHashCode use this dictionary's
        /// reference identity, not its entries; two responses holding equal but separate maps are
        /// unequal.
        /// </summary>
        public IDictionary<string, string> AssemblyKeyByName
        {
            get;
            set;
        }

        public override string ToString()
        {
            return $"{{ {nameof(ServerVersion)} = {this.ServerVersion}, {nameof(License)} = {this.License}, {nameof(Token)} = {this.Token}, {nameof(AssemblyKeyByName)} = {this.AssemblyKeyByName} }}";
        }
        
        public static bool operator !=(LoginResponse left, LoginResponse right)
        {
            return !(left == right);
        }
        
        public static bool operator ==(LoginResponse left, LoginResponse right)
        {
            if (ReferenceEquals(left, right))
                return true;
            if (left is null || right is null)
                return false;
            return Equals(left, right);
        }
        
        public override int GetHashCode()
        {
            // Every field must be non-null here, because GetHashCode on a null field throws
            // NullReferenceException.
            int result = 17;
            result = unchecked(31 * result + this.ServerVersion.GetHashCode());
            result = unchecked(31 * result + this.License.GetHashCode());
            result = unchecked(31 * result + this.Token.GetHashCode());
            result = unchecked(31 * result + this.AssemblyKeyByName.GetHashCode());
            return result;
        }
        
        public override bool Equals(object obj)
        {
            return obj is LoginResponse other && Equals(other);
        }
        
        public bool Equals(LoginResponse other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // With the same Version, strings and dictionary instance, two responses are equal; a
            // copied dictionary breaks equality even when its entries match.
            return ServerVersion == other.ServerVersion 
                && License == other.License 
                && Token == other.Token 
                && AssemblyKeyByName == other.AssemblyKeyByName;
        }
        
        /// <summary>
        /// The clone shares the source's dictionary instance, so adding or removing keys through
        /// either object shows in both.
        /// </summary>
        public LoginResponse Clone()
        {
            return (LoginResponse) MemberwiseClone();
        }
    }
}
