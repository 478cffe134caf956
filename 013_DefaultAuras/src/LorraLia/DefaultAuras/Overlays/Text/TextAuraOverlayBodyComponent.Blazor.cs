namespace LorraLia.DefaultAuras.Overlays.Text;

/// <summary>
/// Body of a text overlay, shown in its overlay window: the overlay's text, drawn again when the overlay changes.
/// </summary>
[BlazorView(DataContextType = typeof(ITextAuraOverlay), ViewTypeKey = AuraOverlayWindowViewModel.BodyViewKey)]
public partial class TextAuraOverlayBodyComponent : BlazorReactiveComponent
{
    protected override void OnInitialized()
    {
        base.OnInitialized();
        DataContextProperty.OfType<ITextAuraOverlay>()
            .Select(x => x.WhenAnyProperty(y => y.Content))
            .Switch()
            .SubscribeAsync(_ => Update())
            .AddTo(Anchors);
    }

    /// <summary>
    /// Required and init-only, so it is set at creation, before rendering.
    /// </summary>
    [Inject]
    public required IBlazorWindowController BlazorWindowAccessor { get; init; }
}
