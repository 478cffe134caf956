using System.Linq;
using DynamicData;
using DynamicData.Kernel;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.ControlFlow;

/// <summary>
/// Embeds another tree by id, looked up in SubTrees.
/// </summary>
[AuraEntity(Name = "SubTree")]
public sealed partial class SubTreeNode : NodeBase<SubTreeNodeProperties>
{
    /// <summary>
    /// Null when no id is set or the id is not in the cache, so a deleted tree leaves the node with
    /// nothing to run.
    /// </summary>
    public IBehaviorTreeNode? SubTree => SubTreeId == null || SubTrees == null ? null : SubTrees.Lookup(SubTreeId).ValueOrDefault();

    [AuraProperty]
    public string? SubTreeId { get; set; }
    
    /// <summary>
    /// The trees of the document the node is in: those of its root.
    /// </summary>
    public IObservableCache<IBehaviorTreeNode, string> SubTrees => (Root as IBehaviorTreeRootNode)?.BehaviorTrees;

    public override int MaxOutputs => 1;
}
