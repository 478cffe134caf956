using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Newtonsoft.Json;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Server reply to a login carrying the license text, token and per-assembly keys.
    /// </summary>
    public sealed class LoginResponse : IEquatable<LoginResponse>
    {
        public Version ServerVersion { get; set; }
        public string License { get; set; }
        public string Token { get; set; }
        public IDictionary<string, string> AssemblyKeyByName { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        public static bool operator !=(LoginResponse left, LoginResponse right)
        {
            return !(left == right);
        }

        public static bool operator ==(LoginResponse left, LoginResponse right)
        {
            return Equals(left, right);
        }

        /// <summary>
        /// AssemblyKeyByName is left out of both hashing and equality, so responses differing only
        /// in keys compare equal.
        /// </summary>
        public override int GetHashCode()
        {
            return $"{ServerVersion};{License};{Token}".GetHashCode();
        }

        public override bool Equals(Object obj)
        {
            return Equals(obj as LoginResponse);
        }

        public bool Equals(LoginResponse other)
        {
            // Version values go through the object overload of string.Equals, which compares them
            // by reference rather than by value.
            return string.Equals(ServerVersion, other?.ServerVersion) && string.Equals(License, other?.License) && string.Equals(Token, other?.Token);
        }

        public LoginResponse Clone()
        {
            // Shallow copy, so the clone shares the same AssemblyKeyByName dictionary.
            return (LoginResponse)this.MemberwiseClone();
        }
    }
}
