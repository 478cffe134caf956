using System;
using Newtonsoft.Json;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Wraps a single string id. A null Id hashes to 0.
    /// </summary>
    public sealed class IdResponse : IEquatable<IdResponse>
    {
        public string Id { get; set; }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Uses the static object.Equals, so two null references compare equal.
        /// </summary>
        public static bool operator !=(IdResponse left, IdResponse right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(IdResponse left, IdResponse right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            return (Id != null ? Id.GetHashCode() : 0);
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is IdResponse other && Equals(other);
        }

        public bool Equals(IdResponse other)
        {
            // Ordinal, case-sensitive comparison of Id, so ids differing only in case are unequal.
            return other != null && Id == other.Id;
        }

        public IdResponse Clone() => new IdResponse
        {
            Id = Id
        };
    }
}
