/*
 * Toolbar component bound to an ICEContext, with a context-menu service supplied by the framework.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AntDesign;
using AntDesign.TableModels;
using BlazorMonacoEditor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.CodeAnalysis;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.CodeEditor;

public partial class CodeEditorToolbar : BlazorReactiveComponent<ICEContext>
{
    /// <summary>
    /// Filled by Blazor dependency injection through [Inject]. Being init-only, it cannot be
    /// reassigned after the component is built.
    /// </summary>
    [Inject]
    public required IBlazorContextMenuService BlazorContextMenuService { get; init; }
}
