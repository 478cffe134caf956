/*
 * Reactive Blazor editor component bound to a SubTreeNode, with no members declared here.
 */
using LorraLia.BehaviorTree.Nodes.ControlFlow;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;

public class SubTreeNodeEditor : BlazorReactiveComponent<SubTreeNode>
{
}
