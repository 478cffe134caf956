/*
 * Reactive component over the Rete control view model that holds an optional editor;
 * ReteEditorIsLoaded is true only once ReteEditor is non-null.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;

namespace LorraLia.BehaviorTree;

public class ReactiveBlazorReteControl : BlazorReactiveComponent<IReactiveBlazorReteControlViewModel>
{
    protected BlazorReteJs.BlazorReteEditor? ReteEditor { get; set; }

    protected bool ReteEditorIsLoaded => ReteEditor != null;
}
