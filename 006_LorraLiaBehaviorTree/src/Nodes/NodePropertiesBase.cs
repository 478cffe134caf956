/*
 * Shared base record implementing INodeProperties. It adds a Vector2 Position that the interface
 * itself does not declare.
 */
using LorraLia.Shared.Model;
using System.Collections.Generic;
using System.Numerics;
using TordaLor.Modularity;

namespace LorraLia.BehaviorTree.Nodes;

public abstract record NodePropertiesBase : AuraPropertiesBase, INodeProperties
{
    public string Name { get; set; }

    public Vector2 Position { get; set; }

    public bool IsEnabled { get; set; }

    public IList<PoeConfigMetadata<LorraLia.Shared.IAuraProperties>> Children { get; set; }
}
