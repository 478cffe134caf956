using LorraLia.BehaviorTree.Nodes.Actions;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;

/// <summary>
/// Editor for an action node that always reports one chosen status.
/// </summary>
public partial class FixedStatusNodeEditor : BlazorReactiveComponent<FixedStatusNode>
{
}
