/*
 * Links a behavior tree to a Blazor Rete.js editor, exposing the editor's nodes, connections and
 * current selection as observable collections around a settable root node.
 */
using BlazorReteJs;
using BlazorReteJs.Api;
using DynamicData;
using LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Scaffolding
{
    public interface IBehaviorTreeAdapter : IDisposableReactiveObject
    {
        BlazorReteEditor ReteEditor { get; set; }
        IObservableCache<BehaviorTreeReteNode, ReteNodeId> ReteNodes { get; }
        IObservableCache<ReteConnection, ReteConnectionId> ReteConnections { get; }
        IObservableList<ReteNodeId> SelectedNodeIds { get; }
        IObservableList<INodeBase> SelectedNodes { get; }
        
        INodeBase RootNode { get; set; }
    }
}
