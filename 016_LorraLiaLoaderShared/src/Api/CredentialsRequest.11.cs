using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Newtonsoft.Json;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Username and password hash pair; equality and hash both use exactly these two fields.
    /// </summary>
    public sealed class CredentialsRequest : IEquatable<CredentialsRequest>
    {
        public string Username { get; set; }
        public string PasswordHash { get; set; }

        public override string ToString()
        {
            // The JSON text contains PasswordHash, so it should not be written to logs.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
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
            // The separator keeps field boundaries apart, so different splits of the same
            // characters rarely produce the same hash input.
            return $"{Username}|{PasswordHash}".GetHashCode();
        }

        public override bool Equals(Object obj)
        {
            return Equals(obj as CredentialsRequest);
        }

        /// <summary>
        /// A null argument matches only an instance whose two fields are both null.
        /// </summary>
        public bool Equals(CredentialsRequest other)
        {
            return string.Equals(Username, other?.Username) && string.Equals(PasswordHash, other?.PasswordHash);
        }

        public CredentialsRequest Clone()
        {
            return (CredentialsRequest)this.MemberwiseClone();
        }
    }
}
