using LorraLia.Controls.Overlay.Models;
using LorraLia.Shared.Model;
using LorraLia.Shared.Scaffolding;

namespace LorraLia.DefaultAuras.Overlays.BehaviorTree;

/// <summary>
/// Overlay that shows the behaviour tree node BehaviorTreeNodeId of the trees linked through Links.
/// </summary>
internal sealed class BehaviorTreeAuraOverlay : AuraOverlayBase<BehaviorTreeAuraOverlayProperties>, IBehaviorTreeAuraOverlay
{
    private string behaviorTreeNodeId;
    private bool showBackground;
    private bool autoZoom;

    public BehaviorTreeAuraOverlay(IAuraListStateEvaluator links)
    {
        Links = links.InheritContext(this).AddTo(Anchors);
        RaisePropertiesWhen(links);
    }

    public IAuraListStateEvaluator Links { get; }

    [AuraProperty]
    public string BehaviorTreeNodeId
    {
        get => behaviorTreeNodeId;
        set => RaiseAndSetIfChanged(ref behaviorTreeNodeId, value);
    }

    [AuraProperty]
    public bool ShowBackground
    {
        get => showBackground;
        set => RaiseAndSetIfChanged(ref showBackground, value);
    }

    [AuraProperty]
    public bool AutoZoom
    {
        get => autoZoom;
        set => RaiseAndSetIfChanged(ref autoZoom, value);
    }

    protected override void VisitLoad(BehaviorTreeAuraOverlayProperties source)
    {
        base.VisitLoad(source);
        Links.Properties = source.EvaluatorProperties;
        BehaviorTreeNodeId = source.BehaviorTreeNodeId;
        ShowBackground = source.ShowBackground;
        AutoZoom = source.AutoZoom;
    }

    protected override void VisitSave(BehaviorTreeAuraOverlayProperties target)
    {
        base.VisitSave(target);
        target.EvaluatorProperties = Links.Properties;
        target.BehaviorTreeNodeId = BehaviorTreeNodeId;
        target.ShowBackground = ShowBackground;
        target.AutoZoom = AutoZoom;
    }
}
