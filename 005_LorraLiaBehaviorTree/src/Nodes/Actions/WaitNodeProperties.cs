/*
 * Settings record for the wait node, holding the wait period as Timeout.
 */
#pragma warning disable CS8669

using System;
using LorraLia.Shared.Modularity;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using LorraLia.Shared.Model;

namespace LorraLia.BehaviorTree.Nodes.Actions;

public sealed record WaitNodeProperties : BTActionNodePropertiesBase, IEquatable<WaitNodeProperties>
{
    /// <summary>
    /// Has no initializer, so a new record holds null here, and WaitNode.VisitLoad then keeps its
    /// default duration.
    /// </summary>
    public TimePeriodProperties Timeout { get; set; }

    public override int Version
    {
        get => base.Version;
        set => base.Version = value;
    }
}
