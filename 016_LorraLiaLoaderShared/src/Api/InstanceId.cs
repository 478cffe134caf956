/*
 * Wraps a single Id string whose ordinal value decides equality and hashing.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class InstanceId : IEquatable<InstanceId>
    {
        public string Id { get; set; }

        public override string ToString()
        {
            return $"User request ({nameof(Id)}: {Id})";
        }

        public static bool operator !=(InstanceId left, InstanceId right) => !(left == right);

        /// <summary>
        /// A null left side equals only a null right side; otherwise this defers to Equals, which
        /// returns false for null.
        /// </summary>
        public static bool operator ==(InstanceId left, InstanceId right) => left is null ? right is null : left.Equals(right);

        public override int GetHashCode() => HashCode.Combine(Id);

        public override bool Equals(object obj) => Equals(obj as InstanceId);

        public bool Equals(InstanceId other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Id == other.Id;
        }

        public InstanceId Clone()
        {
            // Strings are immutable, so this shallow copy shares nothing that can change.
            return (InstanceId) MemberwiseClone();
        }
    }
}
