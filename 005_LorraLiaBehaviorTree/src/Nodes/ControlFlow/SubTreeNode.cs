/*
 * Defines a behavior tree node that refers to a subtree by string id, exposing a SubTree reference
 * and a cache of subtrees keyed by string.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DynamicData;
using LorraLia.BehaviorTree.Metadata;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.ControlFlow;

[AuraEntity(Name = "SubTree", Category = "Behavior Tree")]
public sealed class SubTreeNode : NodeBase<SubTreeNodeProperties>
{
    public IBehaviorTreeNode? SubTree { get; }

    [AuraProperty]
    public string? SubTreeId { get; set; }

    public IObservableCache<IBehaviorTreeNode, string> SubTrees { get; }

    /// <summary>
    /// Allows at most one output.
    /// </summary>
    public override int MaxOutputs => 1;
}
