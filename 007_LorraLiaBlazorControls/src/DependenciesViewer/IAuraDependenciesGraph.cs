/*
 * Contract for a graph of auras: the auras it holds, switches for showing edges, dependencies and
 * background, a cache of linked auras, and methods to add or remove one aura.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using DynamicData;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using TordaLor.Blazor.Controls;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Controls.DependenciesViewer;

public interface IAuraDependenciesGraph
{
    IEnumerable<IAura> Items { get; }
    bool ShowEdges { get; set; }
    bool ShowDependencies { get; set; }
    bool ShowBackground { get; set; }
    /// <summary>
    /// DynamicData source cache keyed by string, so it keeps one entry per key.
    /// </summary>
    ISourceCache<IAura, string> LinkedAuras { get; }
    void Add(IAura aura);
    void Remove(IAura aura);
}
