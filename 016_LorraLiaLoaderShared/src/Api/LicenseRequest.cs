using System;
using System.Collections.Generic;
using LorraLia.Loader.Shared.Scaffolding;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// License message. Equality and hashing use all three fields.
    /// </summary>
    public sealed class LicenseRequest : IEquatable<LicenseRequest>
    {
        public string Username { get; set; }

        public string ClientVersion { get; set; }

        public string Content { get; set; }

        public override string ToString()
        {
            // Content is printed in full, unlike the password hash in the other messages.
            return $"Username: {Username}, ClientVersion: {ClientVersion}, Content: {Content}";
        }

        public static bool operator !=(LicenseRequest left, LicenseRequest right) => !(left == right);

        public static bool operator ==(LicenseRequest left, LicenseRequest right) => EqualityComparer<LicenseRequest>.Default.Equals(left, right);

        public override int GetHashCode()
        {
            unchecked
            {
                // A null field contributes 0. Each step multiplies by 397 and XORs in the next
                // field, so the order matters.
                var hashCode = Username?.GetHashCode() ?? 0;
                hashCode = (hashCode * 397) ^ (ClientVersion?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (Content?.GetHashCode() ?? 0);
                return hashCode;
            }
        }

        public override bool Equals(object other) => Equals(other as LicenseRequest);

        public bool Equals(LicenseRequest other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Username == other.Username && ClientVersion == other.ClientVersion && Content == other.Content;
        }

        /// <summary>
        /// A shallow copy. All fields are immutable strings.
        /// </summary>
        public LicenseRequest Clone()
        {
            return new LicenseRequest
            {
                Username = Username,
                ClientVersion = ClientVersion,
                Content = Content
            };
        }
    }
}
