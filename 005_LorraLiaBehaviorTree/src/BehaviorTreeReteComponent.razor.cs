/*
 * Hosts a Rete editor for a behavior tree. The view model's ReteEditorJson, cast to EditorJson, is
 * passed in. Each ComponentChanged event writes the edited JSON back as a BehaviorTreeEditorModel,
 * and editor commands are routed to the view model's ExecuteCommand.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using BlazorReteJs;
using BlazorReteJs.Api;
using BlazorReteJs.Scaffolding;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree;

public class BehaviorTreeReteComponent : BlazorReactiveComponent<IBehaviorTreeReteComponent>
{
    /// <summary>
    /// In this file ReteEditor is only used inside nameof and is never assigned.
    /// </summary>
    protected BlazorReteEditor ReteEditor { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<BlazorReteEditor>(0);
        builder.AddAttribute(1, "Component", (EditorJson) ViewModel.ReteEditorJson);
        builder.AddAttribute(2, "ComponentChanged", EventCallback.Factory.Create<EditorJson>(this, value =>
        {
            // The node count is logged before the new value is stored.
            Log.Info($"[Debug] Rete node position has changed: {value.Nodes.Count().ToPrintable()}");
            ViewModel.ReteEditorJson = (BehaviorTreeEditorModel) value;
        }));
        builder.AddAttribute(4, nameof(ReteEditor.ExecuteCommandOverride), ViewModel.ExecuteCommand);
        builder.CloseComponent();
    }
}
