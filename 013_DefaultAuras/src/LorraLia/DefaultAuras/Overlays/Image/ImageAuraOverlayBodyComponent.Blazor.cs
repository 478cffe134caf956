namespace LorraLia.DefaultAuras.Overlays.Image;

/// <summary>
/// Body of an image overlay, shown in its overlay window: the overlay's image, its ImageData materialized from the
/// storage that holds it and made readable by the resolver, as a data URL; loaded again when ImageData changes.
/// </summary>
[BlazorView(DataContextType = typeof(IImageAuraOverlay), ViewTypeKey = AuraOverlayWindowViewModel.BodyViewKey)]
public partial class ImageAuraOverlayBodyComponent : BlazorReactiveComponent
{
    private Task loading = Task.CompletedTask;

    /// <summary>
    /// These services are required and init-only, so they are set at creation, before rendering.
    /// </summary>
    [Inject]
    public required IResourceRefMaterializationService MaterializationService { get; init; }

    [Inject]
    public required IImageBinaryResourceResolver BinaryResourceResolver { get; init; }

    [Inject]
    public required IBlazorWindowController BlazorWindowAccessor { get; init; }

    /// <summary>
    /// The shown image as a data URL; null while the overlay has none (or it failed to load).
    /// </summary>
    public string ImageSource { get; private set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        DataContextProperty.OfType<IImageAuraOverlay>()
            .Select(x => x.WhenAnyProperty(y => y.ImageData).Select(_ => x.ImageData).StartWith(x.ImageData))
            .Switch()
            .Subscribe(x => loading = ShowImage(x))
            .AddTo(Anchors);
    }

    /// <summary>
    /// The first render waits for the image.
    /// </summary>
    protected override Task OnParametersSetAsync()
    {
        return loading;
    }

    private async Task ShowImage(BinaryResourceRef imageData)
    {
        string source = null;
        try
        {
            var image = imageData == null ? null : await BinaryResourceResolver.ToWpfImage(await MaterializationService.Materialize(imageData), CancellationToken.None);
            if (image?.Value is { Length: > 0 } data)
            {
                // The resolved image is PNG, JPEG, GIF, BMP, TIFF or ICO, the one ImageSharp does not detect.
                source = $"data:{SixLabors.ImageSharp.Image.DetectFormat(data)?.DefaultMimeType ?? "image/x-icon"};base64,{Convert.ToBase64String(data)}";
            }
        }
        catch (Exception e)
        {
            Log.Warn($"Failed to load the image {imageData}", e);
        }

        if (ReferenceEquals(imageData, (DataContext as IImageAuraOverlay)?.ImageData))
        {
            ImageSource = source;
            await Update();
        }
    }
}
