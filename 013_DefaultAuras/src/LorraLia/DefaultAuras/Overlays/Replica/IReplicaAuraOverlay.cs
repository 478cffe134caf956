/*
 * Declares a lockable aura overlay with a read-only region model and window selector, plus a
 * settable target window match expression.
 */
using LorraLia.Shared.Model;
using LorraLia.Shared.Overlays;
using LorraLia.Shared.Services;
using TordaLor.Native;

namespace LorraLia.DefaultAuras.Overlays.Replica;

public interface IReplicaAuraOverlay : IAuraOverlay, ICanBeLocked
{
    public IComplexPositionModel ReplicaRegion { get; }
    
    public IWindowSelector WindowSelector { get; }
    
    public WindowMatchExpression TargetWindow { get; set; }
}
