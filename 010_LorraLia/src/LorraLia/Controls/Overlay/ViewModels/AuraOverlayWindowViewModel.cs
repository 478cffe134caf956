using System;
using System.IO;
using System.Reactive.Linq;
using System.Windows.Media.Imaging;
using LorraLia.Shared.Overlays;
using ReactiveUI;
using TordaLor.Modularity;
using TordaLor.Native;
using TordaLor.Scaffolding;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;

namespace LorraLia.Controls.Overlay.ViewModels;

/// <summary>
/// The overlay window of one aura overlay: its bounds are the overlay's position (OverlayPosition.Bounds), a size
/// set here stays within the overlay's MinSize and MaxSize (an empty side sets no limit), and it may be dragged
/// unless the overlay is locked and not MovableIfLocked. The window shows the overlay's view under BodyViewKey.
/// </summary>
public sealed class AuraOverlayWindowViewModel : DisposableReactiveObject, IAuraOverlayWindowViewModel
{
    /// <summary>
    /// The [BlazorView] key of an overlay kind's body, the view shown inside its overlay window (the view without a
    /// key is its editor).
    /// </summary>
    public const string BodyViewKey = "AuraOverlayBodyTemplate";

    private IAuraOverlay overlay;

    public AuraOverlayWindowViewModel(IOverlayWindowController overlayController)
    {
        OverlayController = overlayController;
        this.WhenAnyValue(x => x.Overlay)
            .Select(x => x == null
                ? Observable.Return(string.Empty)
                : x.OverlayPosition.Bounds.WhenAnyProperty().Select(_ => nameof(Bounds))
                    .Merge(x.OverlayPosition.SourceBounds.WhenAnyProperty().Select(_ => nameof(SourceWindowSize)))
                    .Merge(x.WhenAnyProperty().Select(y => y.EventArgs.PropertyName)))
            .Switch()
            .Subscribe(_ =>
            {
                RaisePropertyChanged(nameof(Bounds));
                RaisePropertyChanged(nameof(X));
                RaisePropertyChanged(nameof(Y));
                RaisePropertyChanged(nameof(Width));
                RaisePropertyChanged(nameof(Height));
                RaisePropertyChanged(nameof(ThumbnailSize));
                RaisePropertyChanged(nameof(SourceWindowSize));
                RaisePropertyChanged(nameof(Movable));
            })
            .AddTo(Anchors);
    }

    /// <summary>
    /// The overlay the window shows.
    /// </summary>
    public IAuraOverlay Overlay
    {
        get => overlay;
        set => RaiseAndSetIfChanged(ref overlay, value);
    }

    public IOverlayWindowController OverlayController { get; }

    public bool Movable => overlay != null && (!overlay.IsLocked || overlay.MovableIfLocked);

    public BitmapSource Icon => overlay?.WindowIconData?.Value is { Length: > 0 } iconData ? LoadIcon(iconData) : null;

    public Rectangle Bounds => overlay == null
        ? Rectangle.Empty
        : new Rectangle(overlay.OverlayPosition.Bounds.X, overlay.OverlayPosition.Bounds.Y, overlay.OverlayPosition.Bounds.Width, overlay.OverlayPosition.Bounds.Height);

    public int X
    {
        get => Bounds.X;
        set => overlay.OverlayPosition.Bounds.X = value;
    }

    public int Y
    {
        get => Bounds.Y;
        set => overlay.OverlayPosition.Bounds.Y = value;
    }

    public int Width
    {
        get => Bounds.Width;
        set => overlay.OverlayPosition.Bounds.Width = Clamp(value, overlay.MinSize.Width, overlay.MaxSize.Width);
    }

    public int Height
    {
        get => Bounds.Height;
        set => overlay.OverlayPosition.Bounds.Height = Clamp(value, overlay.MinSize.Height, overlay.MaxSize.Height);
    }

    public Size ThumbnailSize => Bounds.Size;

    public Size SourceWindowSize => overlay == null
        ? Size.Empty
        : new Size(overlay.OverlayPosition.SourceBounds.Width, overlay.OverlayPosition.SourceBounds.Height);

    private static int Clamp(int value, int min, int max)
    {
        if (max > 0 && value > max)
        {
            value = max;
        }

        return min > 0 && value < min ? min : value;
    }

    private static BitmapSource LoadIcon(byte[] iconData)
    {
        using var stream = new MemoryStream(iconData);
        return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
    }
}
