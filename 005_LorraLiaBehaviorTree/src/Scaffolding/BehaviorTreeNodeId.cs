/*
 * Wraps a string as a node identifier. Equality, hashing and ordering all use the
 * invariant-culture, case-insensitive comparer, so the type can key dictionaries and caches
 * consistently. For example, "Node1" and "NODE1" are equal, hash alike and compare as 0.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.BehaviorTree.Scaffolding
{
    public readonly struct BehaviorTreeNodeId : IComparable<BehaviorTreeNodeId>, IEquatable<BehaviorTreeNodeId>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string value;
        /// <summary>
        /// Empty wraps an empty string, while default(BehaviorTreeNodeId) wraps null. The two are
        /// not equal, because the comparer treats null and empty as different.
        /// </summary>
        public static readonly BehaviorTreeNodeId Empty = new BehaviorTreeNodeId(string.Empty);

        public string Value => value;

        public BehaviorTreeNodeId(string value)
        {
            this.value = value;
        }

        public bool Equals(BehaviorTreeNodeId other)
        {
            return StringComparer.InvariantCultureIgnoreCase.Equals(value, other.value);
        }

        public override bool Equals(object obj)
        {
            return obj is BehaviorTreeNodeId other && Equals(other);
        }

        /// <summary>
        /// A null value hashes to 0. The hash must keep using the same comparer as Equals, or equal
        /// ids would fall into different dictionary buckets.
        /// </summary>
        public override int GetHashCode()
        {
            return (value != null ? StringComparer.InvariantCultureIgnoreCase.GetHashCode(value) : 0);
        }

        public override string ToString()
        {
            // Returns null for a default instance.
            return value;
        }

        public static bool operator ==(BehaviorTreeNodeId a, BehaviorTreeNodeId b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(BehaviorTreeNodeId a, BehaviorTreeNodeId b)
        {
            return !(a == b);
        }

        /// <summary>
        /// A null value sorts before any string, including the empty one.
        /// </summary>
        public int CompareTo(BehaviorTreeNodeId other)
        {
            return StringComparer.InvariantCultureIgnoreCase.Compare(value, other.value);
        }
    }
}
