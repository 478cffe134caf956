using System.Linq;
using DynamicData;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.ControlFlow;

/// <summary>
/// Embeds another tree by id, looked up in SubTrees.
/// </summary>
[AuraEntity(Name = "SubTree")]
public sealed class SubTreeNode : NodeBase<SubTreeNodeProperties>
{
    /// <summary>
    /// Null when no id is set or the id is not in the cache, so a deleted tree leaves the node with
    /// nothing to run.
    /// </summary>
    public IBehaviorTreeNode? SubTree => SubTreeId == null ? null : SubTrees.Lookup(SubTreeId).ValueOrDefault();

    [AuraProperty]
    public string? SubTreeId
    {
        get => Configuration.TreeId;
        set => Configuration.TreeId = value;
    }
    
    public IObservableCache<IBehaviorTreeNode, string> SubTrees { get; }

    public override int MaxOutputs => 1;
}
