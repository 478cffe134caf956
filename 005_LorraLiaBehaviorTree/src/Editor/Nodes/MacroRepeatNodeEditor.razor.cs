using LorraLia.BehaviorTree.Nodes.Macro;
using TordaLor.Blazor;
using TordaLor.Reactive;

namespace LorraLia.BehaviorTree.Editor.Nodes;

public partial class MacroRepeatNodeEditor : BlazorReactiveComponent<MacroRepeatNode>
{
}
