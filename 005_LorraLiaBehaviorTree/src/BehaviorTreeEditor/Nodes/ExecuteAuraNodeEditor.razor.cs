/*
 * Code-behind for a Blazor editor bound to an ExecuteAuraNode. Like the other node editors here,
 * it exposes get-only ShowPopupEditor and RemoveEvaluator command wrappers for its markup.
 */
using AntDesign;
using BlazorReteJs.Api;
using LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;
using LorraLia.BehaviorTree.Nodes.Actions;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Wpf;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes
{
    public partial class ExecuteAuraNodeEditor : BlazorReactiveComponent<ExecuteAuraNode>
    {
        public ICommandWrapper ShowPopupEditor { get; }
        
        public ICommandWrapper RemoveEvaluator { get; }
    }
}
