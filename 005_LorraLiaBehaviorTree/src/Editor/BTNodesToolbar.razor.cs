using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Services;

namespace LorraLia.BehaviorTree.Editor;

[BlazorView(IsForManualRegistrationOnly = true)]
public partial class BTNodesToolbar : BlazorReactiveComponent<IReactiveBehaviorTreeEditor>
{
}
