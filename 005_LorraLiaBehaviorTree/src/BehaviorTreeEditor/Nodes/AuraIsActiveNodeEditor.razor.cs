/*
 * Code-behind for a Blazor editor bound to an AuraIsActiveNode. It exposes two get-only command
 * wrappers, ShowPopupEditor and RemoveEvaluator, for its markup to bind to.
 */
using AntDesign;
using BlazorReteJs.Api;
using LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;
using LorraLia.BehaviorTree.Nodes.Conditions;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes
{
    public partial class AuraIsActiveTreeNodeEditor : BlazorReactiveComponent<AuraIsActiveNode>
    {
        public ICommandWrapper ShowPopupEditor { get; }
        
        public ICommandWrapper RemoveEvaluator { get; }
    }
}
