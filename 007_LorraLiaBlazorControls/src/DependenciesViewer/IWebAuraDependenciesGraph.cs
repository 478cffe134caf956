/*
 * Extends the aura dependencies graph contract with a settable Rete editor whose nodes are typed
 * by dependencies viewer node parameters. It keeps the base members, including the three show
 * switches and the linked auras cache.
 */
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.Json;
using BlazorReteJs;
using DynamicData;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using TordaLor.Blazor.Services;

namespace LorraLia.Blazor.Controls.DependenciesViewer;

public interface IWebAuraDependenciesGraph : IAuraDependenciesGraph
{
    BlazorReteEditor<DependenciesViewerNodeParams> ReteEditor { get; set; }
}
