using BlazorReteJs.Api;
using LorraLia.Controls.Overlay.Models;
using LorraLia.Shared.Model;
using LorraLia.Shared.Scaffolding;

namespace LorraLia.DefaultAuras.Overlays.Graph;

/// <summary>
/// Overlay that draws the auras linked through Links, and their dependencies, as a graph.
/// </summary>
internal sealed class DependenciesGraphAuraOverlay : AuraOverlayBase<OverlayDependenciesViewerProperties>, IDependenciesGraphAuraOverlay
{
    private bool showDependencies;
    private bool showEdges;
    private bool autoArrange;
    private bool showBackground;
    private ReteArrangeDirection arrangeDirection;
    private ReteArrangeAlgorithm arrangeAlgorithm;

    public DependenciesGraphAuraOverlay(IAuraListStateEvaluator links)
    {
        Links = links.InheritContext(this).AddTo(Anchors);
        RaisePropertiesWhen(links);
    }

    public IAuraListStateEvaluator Links { get; }

    [AuraProperty]
    public bool ShowDependencies
    {
        get => showDependencies;
        set => RaiseAndSetIfChanged(ref showDependencies, value);
    }

    [AuraProperty]
    public bool ShowEdges
    {
        get => showEdges;
        set => RaiseAndSetIfChanged(ref showEdges, value);
    }

    [AuraProperty]
    public bool AutoArrange
    {
        get => autoArrange;
        set => RaiseAndSetIfChanged(ref autoArrange, value);
    }

    [AuraProperty]
    public bool ShowBackground
    {
        get => showBackground;
        set => RaiseAndSetIfChanged(ref showBackground, value);
    }

    [AuraProperty]
    public ReteArrangeDirection ArrangeDirection
    {
        get => arrangeDirection;
        set => RaiseAndSetIfChanged(ref arrangeDirection, value);
    }

    [AuraProperty]
    public ReteArrangeAlgorithm ArrangeAlgorithm
    {
        get => arrangeAlgorithm;
        set => RaiseAndSetIfChanged(ref arrangeAlgorithm, value);
    }

    protected override void VisitLoad(OverlayDependenciesViewerProperties source)
    {
        base.VisitLoad(source);
        Links.Properties = source.EvaluatorProperties;
        ShowDependencies = source.ShowDependencies;
        ShowEdges = source.ShowEdges;
        AutoArrange = source.AutoArrange;
        ShowBackground = source.ShowBackground;
        ArrangeDirection = source.ArrangeDirection;
        ArrangeAlgorithm = source.ArrangeAlgorithm;
    }

    protected override void VisitSave(OverlayDependenciesViewerProperties target)
    {
        base.VisitSave(target);
        target.EvaluatorProperties = Links.Properties;
        target.ShowDependencies = ShowDependencies;
        target.ShowEdges = ShowEdges;
        target.AutoArrange = AutoArrange;
        target.ShowBackground = ShowBackground;
        target.ArrangeDirection = ArrangeDirection;
        target.ArrangeAlgorithm = ArrangeAlgorithm;
    }
}
