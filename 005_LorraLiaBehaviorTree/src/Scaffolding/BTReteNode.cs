/*
 * A Rete node that re-exposes its id as a typed ReteNodeId and holds a nullable behavior tree node
 * id field.
 */
using BlazorReteJs.Api;
using LorraLia.BehaviorTree.Nodes;
using PropertyBinder;

namespace LorraLia.BehaviorTree.Scaffolding;

public class BTReteNode : ReteNode
{
    public new ReteNodeId Id => new(base.Id);
    
    public IJsField<BehaviorTreeNodeId?> BehaviorTreeNodeId { get; }
}
