namespace LorraLia.DefaultAuras.Overlays.Text;

public partial class TextAuraOverlayBodyComponent : BlazorReactiveComponent
{
    /// <summary>
    /// Required and init-only, so it is set at creation, before rendering.
    /// </summary>
    [Inject]
    public required IBlazorWindowController BlazorWindowAccessor { get; init; }
}
