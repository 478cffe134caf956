/*
 * Request object carrying a username, a client version and a content string, shown as JSON and
 * compared by value. Equality, the == and != operators and GetHashCode all use only Username and
 * Content, so two requests that differ only in ClientVersion are equal and hash alike.
 */
using System;
using System.Diagnostics;
using TordaLor.Converters;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// The debugger shows the JSON from ToString, and nq drops the surrounding quotes.
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class ContentRequest : IEquatable<ContentRequest>
    {
        public string Username { get; set; }

        public string ClientVersion { get; set; }

        public string Content { get; set; }

        public override string ToString()
        {
            return Json.Stringify(this);
        }

        public static bool operator !=(ContentRequest left, ContentRequest right)
        {
            return !(left == right);
        }

        public static bool operator ==(ContentRequest left, ContentRequest right)
        {
            // The static object.Equals treats two nulls as equal and one null as unequal before it
            // calls the virtual Equals.
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying the first hash by 397 and XOR-ing the second mixes the two fields;
                // unchecked lets the product wrap instead of throwing, and a null field adds 0.
                return ((Username != null ? Username.GetHashCode() : 0) * 397) ^ (Content != null ? Content.GetHashCode() : 0);
            }
        }

        public override bool Equals(object other)
        {
            return Equals(other as ContentRequest);
        }

        public bool Equals(ContentRequest other)
        {
            if (ReferenceEquals(null, other))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return string.Equals(Username, other.Username) && string.Equals(Content, other.Content);
        }

        /// <summary>
        /// The strings are immutable, so changing the copy's properties never affects the original.
        /// </summary>
        public ContentRequest Clone()
        {
            return new ContentRequest
            {
                Content = Content,
                ClientVersion = ClientVersion,
                Username = Username
            };
        }
    }
}
