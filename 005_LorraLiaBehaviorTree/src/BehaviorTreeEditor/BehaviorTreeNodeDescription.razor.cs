/*
 * Takes a node id as a parameter and looks the node up through the view model each time Node is
 * read, logging both whenever parameters change.
 */
using LorraLia.BehaviorTree.Nodes;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor;

public class BehaviorTreeNodeDescription : BlazorReactiveComponent
{
    [Parameter]
    public BehaviorTreeNodeId NodeRef { get; set; }
    
    public INodeBase Node => ViewModel.GetNode(NodeRef);

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        Log.Info($"[Debug] Parameters changed: NodeRef={NodeRef}, Node={Node}");
    }
}
