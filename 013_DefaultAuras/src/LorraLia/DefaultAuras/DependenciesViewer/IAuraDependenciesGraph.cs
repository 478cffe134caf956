/*
 * Contract for a dependency graph of auras: a set of items added and removed one at a time,
 * display toggles, and a string-keyed cache of linked auras.
 */
#nullable enable
using System.Collections.Generic;
using BlazorReteJs;
using DynamicData;
using LorraLia.Shared;

namespace LorraLia.DefaultAuras.DependenciesViewer;

public interface IAuraDependenciesGraph
{
    IEnumerable<IAura> Items { get; }
    bool ShowEdges { get; set; }
    bool ShowDependencies { get; set; }
    bool ShowBackground { get; set; }
    ISourceCache<IAura, string> LinkedAuras { get; }
    
    void Add(IAura aura);
    void Remove(IAura aura);
}
