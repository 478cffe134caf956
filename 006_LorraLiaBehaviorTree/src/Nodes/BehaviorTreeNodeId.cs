/*
 * Wraps a node identifier string as a value type. It compares, hashes and orders that string
 * ordinally, so equality and sorting do not depend on culture.
 */
using System;
namespace LorraLia.BehaviorTree.Nodes;

public readonly struct BehaviorTreeNodeId : IComparable<BehaviorTreeNodeId>, IEquatable<BehaviorTreeNodeId>
{
    private readonly string value;

    /// <summary>
    /// Default instance whose value is null; it equals any id built from null.
    /// </summary>
    public static readonly BehaviorTreeNodeId Empty;

    public string Value => value;

    public BehaviorTreeNodeId(string value)
    {
        this.value = value;
    }

    public bool Equals(BehaviorTreeNodeId other)
    {
        return string.Equals(value, other.value, StringComparison.Ordinal);
    }

    public override bool Equals(object obj)
    {
        return obj is BehaviorTreeNodeId other && Equals(other);
    }

    public override int GetHashCode()
    {
        // A null value hashes to 0, which matches Equals treating two nulls as equal.
        return value != null ? StringComparer.Ordinal.GetHashCode(value) : 0;
    }

    public override string ToString()
    {
        return value;
    }

    public static bool operator ==(BehaviorTreeNodeId a, BehaviorTreeNodeId b)
    {
        return a.Equals(b);
    }

    public static bool operator !=(BehaviorTreeNodeId a, BehaviorTreeNodeId b)
    {
        return !a.Equals(b);
    }

    public int CompareTo(BehaviorTreeNodeId other)
    {
        // Ordinal comparison places a null value before any non-null string.
        return string.CompareOrdinal(value, other.value);
    }
}
