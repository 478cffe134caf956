/*
 * Code-behind for a Blazor editor bound to a BehaviorTreeRootNode, exposing ShowPopupEditor and
 * RemoveEvaluator command wrappers.
 */
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes
{
    public partial class BehaviorTreeRootNodeEditor : BlazorReactiveComponent<BehaviorTreeRootNode>
    {
        public ICommandWrapper ShowPopupEditor { get; }
        
        public ICommandWrapper RemoveEvaluator { get; }
    }
}
