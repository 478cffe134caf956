/*
 * Carries a free-text report with the sender's username and client version, with value equality
 * and hashing over all three strings.
 */
using System;
namespace LorraLia.Loader.Shared.Api
{
    public sealed class ReportRequest : IEquatable<ReportRequest>
    {
        public string Username { get; set; }

        public string ClientVersion { get; set; }

        public string Content { get; set; }

        public override string ToString()
        {
            // Unlike the login types, the whole Content goes into the text, so a long report
            // yields a long string.
            return $"{nameof(Username)}: {Username}, {nameof(ClientVersion)}: {ClientVersion}, {nameof(Content)}: {Content}";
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
            return HashCode.Combine(Username, ClientVersion, Content);
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is ReportRequest other && Equals(other);
        }

        public bool Equals(ReportRequest other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // All three are ordinal string compares, so two reports match only when username,
            // version and content are identical, with null matching null.
            return Username == other.Username &&
                   ClientVersion == other.ClientVersion &&
                   Content == other.Content;
        }
    }
}
