/*
 * Blazor component that takes an overlay plus title, description and icon class text as
 * parameters, with a window controller injected.
 */
namespace LorraLia.DefaultAuras.Overlays;

public partial class OverlayUnderConstructionBody : ComponentBase
{
    [Inject]
    public required IBlazorWindowController BlazorWindowAccessor { get; init; }

    [Parameter]
    public IAuraOverlay Overlay { get; set; }

    [Parameter]
    public string Title { get; set; }

    [Parameter]
    public string Description { get; set; }

    [Parameter]
    public string IconClass { get; set; }
}
