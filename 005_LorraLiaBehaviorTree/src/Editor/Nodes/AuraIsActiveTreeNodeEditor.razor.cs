/*
 * Declares a Blazor reactive component that edits an AuraIsActiveNode and is registered as its
 * node editor view; it exposes three command wrappers for the view to bind to.
 */
using System.Reactive.Linq;
using LorraLia.BehaviorTree.Nodes.Conditions;
using LorraLia.Shared.Services;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class AuraIsActiveTreeNodeEditor : TordaLor.Blazor.BlazorReactiveComponent<AuraIsActiveNode>
{
    public ICommandWrapper ShowPopupEditor { get; } = null!;

    public ICommandWrapper RemoveEvaluator { get; } = null!;
    
    public ICommandWrapper NavigateToItem { get; } = null!;
}
