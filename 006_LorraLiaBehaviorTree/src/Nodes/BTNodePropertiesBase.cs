using LorraLia.Shared;
using LorraLia.Shared.Model;
using TordaLor.Modularity;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Numerics;

namespace LorraLia.BehaviorTree.Nodes;

/// <summary>
/// Shared settings for every behaviour tree node; Children holds each child's settings wrapped in
/// TordaLor config metadata.
/// </summary>
public abstract record BTNodePropertiesBase : AuraPropertiesBase, IBTNodeProperties
{
    public string Name { get; set; }

    public Vector2 Position { get; set; }

    public bool IsEnabled { get; set; }

    public IList<PoeConfigMetadata<IAuraProperties>> Children { get; set; }
}
