/*
 * Rete node that keeps its behavior tree node id in a field and derives its Rete id from that
 * field.
 */
using BlazorReteJs.Api;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.Actions;
using LorraLia.BehaviorTree.Nodes.Conditions;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.BehaviorTree.Nodes.Decorators;
using LorraLia.Shared;
using TordaLor;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.BehaviorTree.Scaffolding;

public class BehaviorTreeReteNode : ReteNode
{
    /// <summary>
    /// Recomputed on every read by an explicit conversion of the field's current Value, so it
    /// follows any change to that field.
    /// </summary>
    public ReteNodeId Id => (ReteNodeId) BehaviorTreeNodeId.Value;
    
    public IJsField<BehaviorTreeNodeId?> BehaviorTreeNodeId { get; }
}
