using TordaLor.Blazor.Controls;
using TordaLor.Scaffolding;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using BehaviorTreeViewModel = LorraLia.BehaviorTree.Nodes.BehaviorTree;

namespace LorraLia.BehaviorTree.Editor;

[BlazorView(IsForManualRegistrationOnly = true)]
public partial class BTToolbar : BlazorReactiveComponent<IReactiveBehaviorTreeEditor>
{
}
