/*
 * A Blazor code-behind for a reactive component bound to a RoslynCEItem. It receives only the
 * editor context, cascaded by name.
 */
using System.Collections.Immutable;
using System.Reactive;
using BlazorMonacoEditor.Scaffolding;
using LorraLia.Blazor.Shared.CodeEditor.Tabs;
using Microsoft.AspNetCore.Components;
using Microsoft.CodeAnalysis;
using TordaLor;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.CodeEditor.FileTree;

public partial class CEFileTreeNode : BlazorReactiveComponent<RoslynCEItem>
{
    /// <summary>
    /// Without an ancestor cascading a value named "EditorContext", this is null.
    /// </summary>
    [CascadingParameter(Name = "EditorContext")] public ICEContext EditorContext { get; set; }
}
