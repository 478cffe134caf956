/*
 * Reactive Blazor editor component bound to a control-flow BehaviorTreeNode, with no members
 * declared here.
 */
using LorraLia.BehaviorTree.Nodes.ControlFlow;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;

public class BehaviorTreeNodeEditor : BlazorReactiveComponent<BehaviorTreeNode>
{
}
