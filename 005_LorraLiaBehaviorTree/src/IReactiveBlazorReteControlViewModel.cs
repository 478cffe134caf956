/*
 * View-model contract for the Rete control: the loaded root, the chosen tree and node, the list of
 * trees, and commands for zoom, arrange, file load and save, unload and adding a tree.
 */
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree;

public interface IReactiveBlazorReteControlViewModel : IDisposableReactiveObject
{
    IBehaviorTreeRootNode BehaviorTreeRoot { get; set; }

    IBehaviorTreeNode SelectedBehaviorTreeNode { get; set; }
    
    INodeBase SelectedNode { get; }

    IReadOnlyObservableCollection<IBehaviorTreeNode> BehaviorTrees { get; }
    
    ICommandWrapper ZoomCommand { get; }
    
    ICommandWrapper ArrangeCommand { get; }
    
    ICommandWrapper LoadFromFileCommand { get; }

    ICommandWrapper SaveToFileCommand { get; }
    
    ICommandWrapper UnloadCommand { get; }
    
    ICommandWrapper AddNewTreeCommand { get; }
}
