/*
 * A Blazor code-behind for a reactive component bound to a RoslynCEItem. It takes the editor
 * context from a cascade and a context-menu service from injection.
 */
using System.Reactive;
using BlazorMonacoEditor.Scaffolding;
using LorraLia.Blazor.Shared.CodeEditor.Tabs;
using LorraLia.Repl;
using Microsoft.AspNetCore.Components;
using Microsoft.CodeAnalysis;
using TordaLor;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.CodeEditor.FileTree;

public partial class CEFileTreeItemTitle : BlazorReactiveComponent<RoslynCEItem>
{
    /// <summary>
    /// The cascade is matched by name, so an ancestor must supply a value named "EditorContext", or
    /// this stays null.
    /// </summary>
    [CascadingParameter(Name = "EditorContext")] public ICEContext EditorContext { get; set; }

    [Inject] public IBlazorContextMenuService BlazorContextMenuService { get; init; }
}
