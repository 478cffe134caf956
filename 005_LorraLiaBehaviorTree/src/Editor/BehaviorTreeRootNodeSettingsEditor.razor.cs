using AntDesign;
using TordaLor.Blazor;
using TordaLor.Scaffolding;
using System.Reactive.Linq;

namespace LorraLia.BehaviorTree.Editor;

public partial class BehaviorTreeRootNodeSettingsEditor : BlazorReactiveComponent<BehaviorTreeRootNode>
{
}
