/*
 * Registers three Blazor components for a SequenceNode model, each tagged by BlazorView with a
 * different view-type key: a description template, an icon template and an editor template. None
 * declares members of its own here, so each relies on what BlazorReactiveComponent provides.
 */
using System.Reactive.Concurrency;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public class SequenceNodeDescription : BlazorReactiveComponent<SequenceNode>
{
}

[BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
public class SequenceNodeIcon : BlazorReactiveComponent<SequenceNode>
{
}

[BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class SequenceNodeEditor : BlazorReactiveComponent<SequenceNode>
{
}
