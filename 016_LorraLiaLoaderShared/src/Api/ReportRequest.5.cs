using System;
using Newtonsoft.Json;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// A report sent by a client. Two reports are equal only when username, client version and
    /// content all match.
    /// </summary>
    public sealed class ReportRequest : IEquatable<ReportRequest>
    {
        public string Username { get; set; }
        public string ClientVersion { get; set; }
        public string Content { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static bool operator !=(ReportRequest left, ReportRequest right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(ReportRequest left, ReportRequest right)
        {
            return Equals(left, right);
        }

        /// <summary>
        /// Follows the same 397-multiplier pattern as the other messages. Null fields contribute 0,
        /// and unchecked allows wraparound.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (Username != null ? Username.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (ClientVersion != null ? ClientVersion.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Content != null ? Content.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// Non-ReportRequest arguments, null included, compare unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is ReportRequest other && Equals(other);
        }

        public bool Equals(ReportRequest other)
        {
            // ClientVersion is compared as plain text, so "1.0" and "1.0.0" count as different.
            return other != null &&
                   Username == other.Username &&
                   ClientVersion == other.ClientVersion &&
                   Content == other.Content;
        }

        /// <summary>
        /// All fields are strings, so this copy is fully independent of the original.
        /// </summary>
        public ReportRequest Clone() => new ReportRequest
        {
            Username = Username,
            ClientVersion = ClientVersion,
            Content = Content
        };
    }
}
