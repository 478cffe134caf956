/*
 * Declares a lockable aura overlay over linked auras, with toggles for dependencies, edges,
 * background and auto-arrange, plus the Rete arrange direction and algorithm.
 */
using BlazorReteJs.Api;
using LorraLia.Shared.Overlays;
using LorraLia.Shared.Services;
using TordaLor.Native;

namespace LorraLia.DefaultAuras.Overlays.Graph;

public interface IDependenciesGraphAuraOverlay : IAuraOverlay, ICanBeLocked
{
    public IAuraListStateEvaluator Links { get; }

    public bool ShowDependencies { get; set; }
    
    public bool ShowEdges { get; set; }
    
    public bool AutoArrange { get; set; }
    
    public bool ShowBackground { get; set; }
    
    public ReteArrangeDirection ArrangeDirection { get; set; }
    
    public ReteArrangeAlgorithm ArrangeAlgorithm { get; set; }
}
