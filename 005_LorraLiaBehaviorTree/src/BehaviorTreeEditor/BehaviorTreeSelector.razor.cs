/*
 * Renders whichever behavior tree the view model currently selects through a DynamicComponent and
 * passes that tree's editor model as the ViewModel parameter.
 */
using System;
using System.Reactive.Linq;
using AntDesign;
using BlazorReteJs.Api;
using LorraLia.BehaviorTree.Nodes;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor;

public class BehaviorTreeSelector : BlazorReactiveComponent<IReactiveBehaviorTreeEditor>
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DynamicComponent>(0);

        // Both attributes read CurrentBehaviorTree, so a null selection fails while the parameter
        // dictionary is being built.
        builder.AddAttribute(1, "Type", ViewModel.CurrentBehaviorTree);
        builder.AddAttribute(2, "Parameters", new RenderFragmentParameterDictionary { { "ViewModel", ViewModel.CurrentBehaviorTree.BehaviorTreeEditorModel } });
        
        builder.CloseComponent();
    }
}
