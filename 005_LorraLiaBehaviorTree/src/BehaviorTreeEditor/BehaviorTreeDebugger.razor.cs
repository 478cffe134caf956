/*
 * Code-behind for a Blazor component bound to a BehaviorTreeRootNode. It holds the selected tree
 * node and item, flags for showing the tree and the variables, and a read-only blackboard
 * collection. RemoveSelected calls Remove on the selected item.
 */
using AntDesign;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.Shared.Model;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Wpf;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor
{
    public class BehaviorTreeDebugger : BlazorReactiveComponent<BehaviorTreeRootNode>
    {
        public TreeNode<INode> SelectedNode { get; set; }
        public INode SelectedItem { get; set; }

        public bool RenderTree { get; set; }
        public bool RenderVariables { get; set; }
        
        public IReadOnlyObservableCollection<AuraVariable> Blackboard { get; }

        protected void RemoveSelected()
        {
            // With nothing selected, this method returns without doing anything.
            if (SelectedItem == null)
            {
                return;
            }
            
            SelectedItem.Remove();
        }
    }
}
