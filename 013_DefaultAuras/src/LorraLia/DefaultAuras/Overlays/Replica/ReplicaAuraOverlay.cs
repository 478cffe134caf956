using LorraLia.Controls.Overlay.Models;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;

namespace LorraLia.DefaultAuras.Overlays.Replica;

/// <summary>
/// Overlay that copies ReplicaRegion of the window matching TargetWindow.
/// </summary>
internal sealed class ReplicaAuraOverlay : AuraOverlayBase<OverlayReplicaCoreProperties>, IReplicaAuraOverlay
{
    public ReplicaAuraOverlay(
        IWindowSelector windowSelector,
        IComplexPositionModel replicaRegion)
    {
        WindowSelector = windowSelector.AddTo(Anchors);
        ReplicaRegion = replicaRegion.AddTo(Anchors);
        // Region changes are part of the saved properties, so they re-raise Properties.
        RaisePropertiesWhen(replicaRegion);
    }

    public IComplexPositionModel ReplicaRegion { get; }

    public IWindowSelector WindowSelector { get; }

    [AuraProperty]
    public WindowMatchExpression TargetWindow
    {
        // The match lives in the window selector; this property only forwards to it.
        get => WindowSelector.TargetWindow;
        set => WindowSelector.TargetWindow = value;
    }

    protected override void VisitLoad(OverlayReplicaCoreProperties source)
    {
        base.VisitLoad(source);
        TargetWindow = source.WindowMatch;
        ReplicaRegion.Properties = source.SourceRegionProperties;
    }

    protected override void VisitSave(OverlayReplicaCoreProperties target)
    {
        base.VisitSave(target);
        target.WindowMatch = TargetWindow;
        target.SourceRegionProperties = ReplicaRegion.Properties;
    }
}
