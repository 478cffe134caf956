using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.Decorators;
using TordaLor.Blazor.Services;
using TordaLor.Blazor.Wpf;
using TordaLor.Scaffolding;
using Microsoft.AspNetCore.Components;

namespace LorraLia.BehaviorTree.Editor.Nodes;

/// <summary>
/// Editor view for cooldown nodes.
/// </summary>
[BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class CooldownNodeEditor : TordaLor.Blazor.BlazorReactiveComponent<CooldownNode>
{
}
