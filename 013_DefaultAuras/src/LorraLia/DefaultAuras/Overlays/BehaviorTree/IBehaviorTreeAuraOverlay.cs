/*
 * Declares a lockable aura overlay with a linked-aura evaluator, a settable tree node id, and
 * background and auto-zoom flags.
 */
using LorraLia.Shared.Overlays;
using LorraLia.Shared.Services;
using TordaLor.Native;

namespace LorraLia.DefaultAuras.Overlays.BehaviorTree;

public interface IBehaviorTreeAuraOverlay : IAuraOverlay, ICanBeLocked
{
    public IAuraListStateEvaluator Links { get; }
    
    public string BehaviorTreeNodeId { get; set; }
    
    public bool ShowBackground { get; set; }
    
    public bool AutoZoom { get; set; }
}
