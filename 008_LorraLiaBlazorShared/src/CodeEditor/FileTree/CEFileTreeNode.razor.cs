using System.Collections.Immutable;
using System.Reactive;
using BlazorMonacoEditor.Models;
using BlazorMonacoEditor.Scaffolding;
using LorraLia.Blazor.Shared.CodeEditor.Tabs;
using LorraLia.CsScriptAuras.Metadata.CodeEditor.Tabs;
using LorraLia.Shared.Localization;
using LorraLia.Shared.Resources;
using LorraLia.Shared.Sublicenses;
using Microsoft.AspNetCore.Components;
using Microsoft.CodeAnalysis;
using TordaLor;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.CodeEditor.FileTree;

public partial class CEFileTreeNode : BlazorReactiveComponent<RoslynCEItem>
{
    /// <summary>
    /// Cascading value matched by the name "EditorContext", so it must match the name the provider
    /// uses.
    /// </summary>
    [CascadingParameter(Name = "EditorContext")] public ICEContext EditorContext { get; set; }
}
