/*
 * Settings record for an action node that adds no fields of its own to those of its base.
 */
#pragma warning disable CS8669

using System;
using LorraLia.Shared.Modularity;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Actions;

public sealed record AlwaysSuccessNodeProperties : BTActionNodePropertiesBase, IEquatable<AlwaysSuccessNodeProperties>
{
    /// <summary>
    /// Reads and writes the base value unchanged.
    /// </summary>
    public override int Version
    {
        get => base.Version;
        set => base.Version = value;
    }
}
