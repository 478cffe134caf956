using LorraLia.BehaviorTree.Nodes.Decorators;
using TordaLor.Blazor;

namespace LorraLia.BehaviorTree.Editor.Nodes
{
    public partial class TimeoutNodeEditor : BlazorReactiveComponent<TimeoutNode>
    {
    }
}
