/*
 * Registers an editor-template and an icon-template Blazor component for the UntilSuccessNode
 * model, told apart by their BlazorView keys; neither declares members of its own here.
 */
using LorraLia.BehaviorTree.Nodes.Decorators;
using LorraLia.Shared.Services;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class UntilSuccessNodeEditor: BlazorReactiveComponent<UntilSuccessNode>
{
}

[BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
public class UntilSuccessNodeIcon: BlazorReactiveComponent<UntilSuccessNode>
{
}
