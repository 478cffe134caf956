/*
 * Request wrapping a single Id string, with value equality on that string and a copy method.
 */
using System;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Grpc.Core.Logging;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class IdentifierRequest : IEquatable<IdentifierRequest>
    {
        public string Id { get; set; } = "";

        public static bool operator !=(IdentifierRequest left, IdentifierRequest right) => !Equals(left, right);

        public static bool operator ==(IdentifierRequest left, IdentifierRequest right) => Equals(left, right);

        /// <summary>
        /// The null check makes a null Id, which the setter allows, hash to 0 instead of throwing;
        /// equal Ids give equal hashes, matching Equals.
        /// </summary>
        public override int GetHashCode() => Id != null ? Id.GetHashCode() : 0;

        public override bool Equals(object obj) => ReferenceEquals(this, obj) || obj is IdentifierRequest other && Equals(other);

        public bool Equals(IdentifierRequest other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Id == other.Id;
        }

        /// <summary>
        /// Returns a separate request, so changing Id on the copy leaves the source untouched.
        /// </summary>
        public IdentifierRequest Clone()
        {
            var result = new IdentifierRequest
            {
                Id = Id
            };
            return result;
        }
    }
}
