using TordaLor.Blazor.Controls;
using TordaLor.Scaffolding;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.BehaviorTree.Editor;

[BlazorView(IsForManualRegistrationOnly = true)]
public partial class BTToolbar : BlazorReactiveComponent<IReactiveBehaviorTreeEditor>
{
}
