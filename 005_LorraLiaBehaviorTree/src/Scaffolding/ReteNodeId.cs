/*
 * A readonly value type wrapping a Rete node id string, with value equality, hashing, ordinal
 * ordering and string conversion; == and != delegate to Equals.
 */
using System;
using System.Reactive;
using Newtonsoft.Json;
using TordaLor.Blazor.Services;

namespace LorraLia.BehaviorTree.Scaffolding;

public readonly partial struct ReteNodeId: IComparable<ReteNodeId>, IEquatable<ReteNodeId>
{
    private readonly string value;
    /// <summary>
    /// Empty is the default struct with a null value, while the constructor turns null into
    /// string.Empty.
    /// </summary>
    public static readonly ReteNodeId Empty = new ReteNodeId();

    public string Value => value;
    public ReteNodeId(string value)
    {
        this.value = value ?? string.Empty;
    }

    public bool Equals(ReteNodeId other)
    {
        return string.Equals(value, other.value);
    }

    public override bool Equals(object obj)
    {
        return obj is ReteNodeId other && Equals(other);
    }

    public override int GetHashCode()
    {
        // A null value hashes to 0.
        return value != null ? value.GetHashCode() : 0;
    }

    public override string ToString()
    {
        return value;
    }

    public static bool operator ==(ReteNodeId a, ReteNodeId b)
    {
        return a.Equals(b);
    }

    public static bool operator !=(ReteNodeId a, ReteNodeId b)
    {
        return !a.Equals(b);
    }

    public int CompareTo(ReteNodeId other)
    {
        // The comparison is ordinal: null sorts before any string, and "Z" (90) sorts before "a"
        // (97).
        return string.Compare(value, other.value, StringComparison.Ordinal);
    }
}
