/*
 * A readonly value type wrapping a Rete connection id string. It provides equality, hashing,
 * ordinal ordering and string conversion, and == and != delegate to Equals.
 */
using System;
using System.Reactive;
using Newtonsoft.Json;
using TordaLor.Blazor.Services;

namespace LorraLia.BehaviorTree.Scaffolding;

public readonly struct ReteConnectionId: IComparable<ReteConnectionId>, IEquatable<ReteConnectionId>
{
    private readonly string value;
    /// <summary>
    /// Empty is default(ReteConnectionId), so its Value and ToString are null. Only the constructor
    /// maps null to string.Empty.
    /// </summary>
    public static readonly ReteConnectionId Empty = new ReteConnectionId();

    public string Value => value;
    public ReteConnectionId(string value)
    {
        this.value = value ?? string.Empty;
    }

    public bool Equals(ReteConnectionId other)
    {
        return string.Equals(value, other.value);
    }

    public override bool Equals(object obj)
    {
        return obj is ReteConnectionId other && Equals(other);
    }

    public override int GetHashCode()
    {
        // A null value, as in Empty, hashes to 0.
        return value != null ? value.GetHashCode() : 0;
    }

    public override string ToString()
    {
        return value;
    }

    public static bool operator ==(ReteConnectionId a, ReteConnectionId b)
    {
        return a.Equals(b);
    }

    public static bool operator !=(ReteConnectionId a, ReteConnectionId b)
    {
        return !a.Equals(b);
    }

    public int CompareTo(ReteConnectionId other)
    {
        // The comparison is ordinal, so a null value sorts first and "B" sorts before "a" because
        // 66 is less than 97.
        return string.Compare(value, other.value, StringComparison.Ordinal);
    }
}
