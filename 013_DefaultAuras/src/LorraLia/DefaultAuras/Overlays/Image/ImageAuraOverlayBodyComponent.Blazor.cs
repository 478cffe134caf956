namespace LorraLia.DefaultAuras.Overlays.Image;

public partial class ImageAuraOverlayBodyComponent : BlazorReactiveComponent
{
    /// <summary>
    /// These services are required and init-only, so they are set at creation, before rendering.
    /// </summary>
    [Inject]
    public required IResourceRefMaterializationService MaterializationService { get; init; }

    [Inject]
    public required IImageBinaryResourceResolver BinaryResourceResolver { get; init; }

    [Inject]
    public required IBlazorWindowController BlazorWindowAccessor { get; init; }
}
