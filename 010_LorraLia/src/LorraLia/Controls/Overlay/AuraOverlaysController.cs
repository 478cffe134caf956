using System;
using System.Reactive.Disposables;
using DynamicData;
using DynamicData.Binding;
using LorraLia.Controls.Overlay.ViewModels;
using LorraLia.Shared;
using LorraLia.Shared.Overlays;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace LorraLia.Controls.Overlay;

/// <summary>
/// Shows the overlays of the active auras: each overlay of an aura whose IsActive is true gets an overlay window
/// (AuraOverlayWindowViewModel, handed to the overlay window controller) until the aura turns inactive or the
/// overlay is removed. Created at the start.
/// </summary>
public sealed class AuraOverlaysController : DisposableReactiveObject
{
    private readonly IOverlayWindowController overlayWindowController;
    private readonly IFactory<AuraOverlayWindowViewModel> windowViewModelFactory;

    public AuraOverlaysController(
        IEyeSharedServices sharedServices,
        IOverlayWindowController overlayWindowController,
        IFactory<AuraOverlayWindowViewModel> windowViewModelFactory)
    {
        this.overlayWindowController = overlayWindowController;
        this.windowViewModelFactory = windowViewModelFactory;
        sharedServices.Auras.Connect()
            .AutoRefresh(x => x.IsActive)
            .Filter(x => x.IsActive == true && x.Model?.Overlays != null)
            .MergeManyChangeSets(x => x.Model.Overlays.Connect())
            .Transform(Show)
            .DisposeMany()
            .Subscribe()
            .AddTo(Anchors);
    }

    private IDisposable Show(IAuraOverlay overlay)
    {
        var windowViewModel = windowViewModelFactory.Create();
        windowViewModel.Overlay = overlay;
        var window = overlayWindowController.RegisterChild(windowViewModel);
        return new CompositeDisposable(window, windowViewModel);
    }
}
