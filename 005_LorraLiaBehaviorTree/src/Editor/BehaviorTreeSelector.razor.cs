using DynamicData;
using DynamicData.Binding;
using LorraLia.BehaviorTree.Nodes;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor;

[BlazorView(IsForManualRegistrationOnly = true)]
public partial class BehaviorTreeSelector : BlazorReactiveComponent<IReactiveBehaviorTreeEditor>
{
}
