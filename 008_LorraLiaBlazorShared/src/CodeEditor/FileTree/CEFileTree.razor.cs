/*
 * A Blazor reactive component over the code editor context, with an injected context-menu service;
 * its render check and first-render hook only pass through to the base component, so its behaviour
 * comes from there.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using LorraLia.Blazor.Shared.CodeEditor.Tabs;
using LorraLia.Repl;
using Microsoft.AspNetCore.Components;
using Microsoft.CodeAnalysis;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.CodeEditor.FileTree;

public class CEFileTree : BlazorReactiveComponent<ICEContext>
{
    [Inject]
    public required IBlazorContextMenuService BlazorContextMenuService { get; init; }

    protected override bool ShouldRender()
    {
        return base.ShouldRender();
    }

    protected override Task OnAfterFirstRenderAsync()
    {
        return base.OnAfterFirstRenderAsync();
    }   
}
