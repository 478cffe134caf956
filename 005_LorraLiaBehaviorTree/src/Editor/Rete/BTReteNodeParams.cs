/*
 * Immutable description of a Rete node, made of a behavior-tree node id and a type name. Equality
 * and hashing both use these two fields, so equal params always hash alike.
 */
using System;
using LorraLia.BehaviorTree.Nodes;

namespace LorraLia.BehaviorTree.Editor.Rete;

public readonly struct BTReteNodeParams : IEquatable<BTReteNodeParams>
{
    public BTNodeId? NodeId { get; init; }

    public string NodeTypeName { get; init; }

    public override string ToString()
    {
        // Only the id is printed; NodeTypeName is left out of the text.
        return $"{nameof(NodeId)}: {NodeId}";
    }

    public static bool operator !=(BTReteNodeParams left, BTReteNodeParams right)
    {
        return !Equals(left, right);
    }

    public static bool operator ==(BTReteNodeParams left, BTReteNodeParams right)
    {
        return Equals(left, right);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(NodeId, NodeTypeName);
    }

    public override bool Equals(object obj)
    {
        return obj is BTReteNodeParams other && Equals(other);
    }

    public bool Equals(BTReteNodeParams other)
    {
        return NodeId == other.NodeId && NodeTypeName == other.NodeTypeName;
    }
}
