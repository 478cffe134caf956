/*
 * Adds automatic layout settings and a settable Rete editor instance to the aura dependency graph.
 */
#nullable enable
using BlazorReteJs;
using BlazorReteJs.Api;

namespace LorraLia.DefaultAuras.DependenciesViewer;

public interface IWebAuraDependenciesGraph : IAuraDependenciesGraph
{
    bool AutoArrange { get; set; }
    ReteArrangeAlgorithm ArrangeAlgorithm { get; set; }
    ReteArrangeDirection ArrangeDirection { get; set; }
    BlazorReteEditor ReteEditor { get; set; }
}
