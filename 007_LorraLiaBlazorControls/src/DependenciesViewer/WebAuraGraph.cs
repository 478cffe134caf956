/*
 * Reactive Blazor component over the web aura dependencies graph that holds its own Rete editor
 * reference and reports whether that editor has loaded.
 */
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Blazored.LocalStorage;
using BlazorReteJs;
using DynamicData;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using TordaLor.Blazor;

namespace LorraLia.Blazor.Controls.DependenciesViewer;

public class WebAuraGraph : BlazorReactiveComponent<IWebAuraDependenciesGraph>
{
    protected BlazorReteEditor<DependenciesViewerNodeParams> ReteEditor { get; set; }
    /// <summary>
    /// Reads Loaded straight from ReteEditor, so ReteEditor must be set before this is read.
    /// </summary>
    protected bool ReteEditorIsLoaded => ReteEditor.Loaded;
}
