using System.ComponentModel;
using System.Security.Cryptography;
using LorraLia.FileNexus.Services;
using System.Reactive.Disposables;
using LorraLia.Controls.Overlay;
using LorraLia.CsScriptAuras.Overlays.CsharpOverlay;
using LorraLia.Controls.Overlay.ViewModels;
using LorraLia.BlazorAuras.Overlays.WebUI;
using LorraLia.DefaultAuras.Overlays.Graph;
using LorraLia.DefaultAuras.Overlays.Image;
using LorraLia.DefaultAuras.Overlays.Replica;
using LorraLia.DefaultAuras.Overlays.Text;
using LorraLia.DefaultAuras.Triggers.Default;
using LorraLia.DefaultAuras.Overlays.BehaviorTree;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Overlays;
using LorraLia.Shared.Items;
using LorraLia.Shared.Services;
using LorraLia.Tests.Shared;
using LorraLia.Tests.UI;
using LorraLia.UI.Core.Models;
using TordaLor.Blazor.Services;
using TordaLor.Modularity;
using TordaLor.Native;
using Unity;
using Xunit;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp;
using Rectangle = SixLabors.ImageSharp.Rectangle;

namespace LorraLia.Tests.Controls;

public sealed class OverlaysAtStartTests : IDisposable
{
    private readonly string dataDirectory = Path.Combine(Path.GetTempPath(), "LorraLiaTests", Guid.NewGuid().ToString("N"));

    public static TheoryData<AuraOverlayPropertiesBase> SavedOverlays => new()
    {
        new OverlayTextCoreProperties { Text = "Flask ready" },
        new OverlayImageCoreProperties(),
        new OverlayReplicaCoreProperties(),
        new BehaviorTreeAuraOverlayProperties { EvaluatorProperties = new AuraEvaluatorProperties() },
        new OverlayDependenciesViewerProperties { EvaluatorProperties = new AuraEvaluatorProperties() },
        new WebUIOverlayProperties { EnableBrowserHotkeys = true },
        new CsharpAuraOverlayProperties(),
    };

    /// <summary>
    /// Each overlay kind registered at the start is created from its saved properties, at its saved position, and
    /// saves them back.
    /// </summary>
    [Theory]
    [MemberData(nameof(SavedOverlays))]
    public void EachOverlayKindIsCreatedFromItsSavedProperties(AuraOverlayPropertiesBase saved)
    {
        using var container = StartContainer.Create("--appDataDirectory", dataDirectory);
        saved.Id = "overlay-1";
        saved.IsLocked = true;
        saved.OverlayPosition = new ComplexPositionProperties { Bounds = new Rectangle(10, 20, 300, 200) };

        var overlay = container.Resolve<IAuraObjectFactory>().CreateModel<IAuraOverlay>(saved);

        Assert.Equal("overlay-1", overlay.Id);
        Assert.Equal((10, 20, 300, 200), (overlay.OverlayPosition.Bounds.X, overlay.OverlayPosition.Bounds.Y, overlay.OverlayPosition.Bounds.Width, overlay.OverlayPosition.Bounds.Height));
        var resaved = Assert.IsAssignableFrom<AuraOverlayPropertiesBase>(overlay.Properties);
        Assert.Equal(saved.GetType(), resaved.GetType());
        Assert.True(resaved.IsLocked);
        Assert.Equal(new Rectangle(10, 20, 300, 200), resaved.OverlayPosition.Bounds);
    }

    /// <summary>
    /// The overlay window controller (App resolves AuraOverlaysController after the start's registrations) gets a
    /// window for each overlay of an active aura, at the overlay's position, until the aura turns inactive. The window
    /// shows the overlay's body view (its BlazorContentControl: the overlay under the body key), and a window moved or
    /// resized is saved with its aura.
    /// </summary>
    [Fact]
    public async Task TheOverlaysOfAnActiveAuraAreHandedToTheOverlayWindow()
    {
        using var container = StartContainer.Create("--appDataDirectory", dataDirectory);
        var overlayWindow = new RecordingOverlayWindowController();
        container.RegisterInstance<IOverlayWindowController>(overlayWindow);
        container.Resolve<AuraOverlaysController>();
        var aura = await container.Resolve<IEyeSharedServices>().CreateAura();

        aura.Properties = (OverlayAuraProperties) aura.Properties with
        {
            TriggerProperties = new[] { new PoeConfigMetadata<IAuraProperties>(new DefaultTriggerProperties { TriggerValue = false }) },
            CoresProperties = new[]
            {
                new PoeConfigMetadata<IAuraProperties>(new OverlayTextCoreProperties
                {
                    Id = "text-1",
                    Text = "Flask ready",
                    OverlayPosition = new ComplexPositionProperties { Bounds = new Rectangle(10, 20, 300, 200) },
                }),
            },
        };

        var trigger = (IDefaultTrigger) aura.Model.Triggers.Items.Single();
        Wait.Until(() => aura.Model.Triggers.IsActive == false, "the aura's triggers");
        trigger.TriggerValue = true;

        Wait.Until(() => overlayWindow.Children.Count == 1, "the overlay window");
        var window = Assert.IsType<AuraOverlayWindowViewModel>(Assert.Single(overlayWindow.Children));
        Assert.Equal("text-1", window.Overlay.Id);
        Assert.Equal(new System.Drawing.Rectangle(10, 20, 300, 200), window.Bounds);

        Assert.Equal("<div>Flask ready</div>", (await RenderBody(container, window.Overlay)).Trim());

        window.X = 50;
        window.Width = 320;
        var auraFile = Path.Combine(dataDirectory, EyeSharedServices.AurasFolderName, aura.Id + ".json");
        Wait.Until(() => File.Exists(auraFile) && ReadShared(auraFile).Contains("\"X\": 50") && ReadShared(auraFile).Contains("\"Width\": 320"), "the moved overlay to be saved");

        await aura.Disable();

        Wait.Until(() => overlayWindow.Children.Count == 0, "the overlay window to close");
    }

    /// <summary>
    /// The aura editor lists the overlays of an aura that is not active.
    /// </summary>
    [Fact]
    public async Task TheEditorOfAnInactiveAuraListsItsOverlays()
    {
        using var container = StartContainer.Create("--appDataDirectory", dataDirectory);
        var aura = await container.Resolve<IEyeSharedServices>().CreateAura();

        aura.Properties = (OverlayAuraProperties) aura.Properties with
        {
            TriggerProperties = new[] { new PoeConfigMetadata<IAuraProperties>(new DefaultTriggerProperties { TriggerValue = false }) },
            CoresProperties = new[] { new PoeConfigMetadata<IAuraProperties>(new OverlayTextCoreProperties { Text = "Flask ready" }) },
        };

        Wait.Until(() => aura.IsActive == false, "the aura to be inactive");
        Assert.Contains("Flask ready", await BlazorScreen.RenderAsync<LorraLia.UI.AuraEditor.WebAuraEditor>(container, new Dictionary<string, object> { { "DataContext", aura } }));
    }

    /// <summary>
    /// An image overlay's body shows the image its ImageData names, read from the data folder's resource storage.
    /// </summary>
    [Fact]
    public async Task TheImageOverlayBodyShowsItsStoredImage()
    {
        using var container = StartContainer.Create("--appDataDirectory", dataDirectory);
        using var png = new MemoryStream();
        using (var image = new Image<Rgba32>(2, 2))
        {
            image.SaveAsPng(png);
        }

        var hash = Convert.ToHexStringLower(SHA256.HashData(png.ToArray()));
        File.WriteAllBytes(Path.Combine(container.Resolve<ILocalResourceRefStorage>().StorageDirectory.FullName, hash), png.ToArray());
        var overlay = container.Resolve<IAuraObjectFactory>().CreateModel<IAuraOverlay>(new OverlayImageCoreProperties { ImageData = new BinaryResourceRef(new Uri($"file:///{hash}")) });

        Assert.Equal($"<img src=\"data:image/png;base64,{Convert.ToBase64String(png.ToArray())}\" />", (await RenderBody(container, overlay)).Trim());
    }

    /// <summary>
    /// The overlay window's content: the overlay's view under the body key.
    /// </summary>
    private static Task<string> RenderBody(IUnityContainer container, IAuraOverlay overlay)
    {
        return BlazorScreen.RenderAsync<BlazorContentPresenter>(container, new Dictionary<string, object>
        {
            { nameof(BlazorContentPresenter.Content), overlay },
            { nameof(BlazorContentPresenter.ViewTypeKey), AuraOverlayWindowViewModel.BodyViewKey },
        });
    }

    private static string ReadShared(string path)
    {
        using var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete));
        return reader.ReadToEnd();
    }

    public void Dispose()
    {
        if (Directory.Exists(dataDirectory))
        {
            Directory.Delete(dataDirectory, true);
        }
    }

    /// <summary>
    /// The overlay window controller, less its WPF windows: the view models it shows.
    /// </summary>
    private sealed class RecordingOverlayWindowController : IOverlayWindowController
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public List<IOverlayViewModel> Children { get; } = new();

        public bool IsEnabled => true;

        public bool IsVisible => true;

        public bool ShowWireframes => false;

        public IWindowHandle LastActiveWindow => null;

        public IOverlayViewModel[] GetChildren() => Children.ToArray();

        public void ActivateLastActiveWindow()
        {
        }

        public IDisposable RegisterChild(IOverlayViewModel viewModel)
        {
            lock (Children)
            {
                Children.Add(viewModel);
            }

            return Disposable.Create(() =>
            {
                lock (Children)
                {
                    Children.Remove(viewModel);
                }
            });
        }
    }
}
