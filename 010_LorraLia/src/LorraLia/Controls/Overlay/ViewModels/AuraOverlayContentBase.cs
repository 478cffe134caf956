/*
 * Holds the bindable state of an overlay window's content (lock, activity, visibility, colours,
 * opacity, sizes and title) and the commands that act on it. Apart from Scheduler, every property
 * in the base class reads and writes through the shared lazy store. IsInEditMode has no setter and
 * changes only through EnterEditMode. The commands toggle lock or click-through, disable the aura
 * model controller, or fit the overlay. FitOverlayCommand checks that there is an overlay and a
 * non-empty source window size, then hands a ratio to ScaleOverlay. ScaleOverlay sizes the overlay
 * from its thumbnail, caps the size, optionally keeps an aspect ratio, and keeps the overlay
 * centred on its old position.
 */
using LorraLia.Shared.Model;
using LorraLia.Shared.Overlays;
using LorraLia.Shared.ViewModels;
using JetBrains.Annotations;
using TordaLor.Native;
using TordaLor.Scaffolding;
using System;
using System.Drawing;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Windows.Forms;
using System.Windows.Input;
using DynamicData;
using DynamicData.Binding;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using Microsoft.Win32;
using TordaLor.Bindings;
using TordaLor.Logging;
using TordaLor.Modularity;
using Color = System.Windows.Media.Color;
using KeyEventArgs = System.Windows.Forms.KeyEventArgs;

namespace LorraLia.Controls.Overlay.ViewModels;

/// <inheritdoc cref="IAuraOverlayContent" />
public abstract partial class AuraOverlayContentBase : DisposableReactiveObjectWithLogger,
    IAuraOverlayContent,
    ICanBeLocked,
    ICanBeActive,
    ICanBeVisible
{
    /// <summary>
    /// Fetched once per instance from SchedulerProvider, with IAuraOverlayWindowViewModel as the
    /// type argument rather than this type; it is not held in the lazy store.
    /// </summary>
    public IScheduler Scheduler { get; } = SchedulerProvider.GetOrCreateSchedulerUnsafe<IAuraOverlayWindowViewModel>();

    public bool IsLocked
    {
        get => lazy.Get<bool>();
        set => lazy.Set(value);
    }
    
    public bool IsUnlockable
    {
        get => lazy.Get<bool>();
        protected set => lazy.Set(value);
    }

    public bool IsActive
    {
        get => lazy.Get<bool>();
        set => lazy.Set(value);
    }

    public bool MovableIfLocked
    {
        get => lazy.Get<bool>();
        protected set => lazy.Set(value);
    }

    public bool IsInitialized
    {
        get => lazy.Get<bool>();
        protected set => lazy.Set(value);
    }
    
    public bool IsVisible
    {
        get => lazy.Get<bool>();
        set => lazy.Set(value);
    }

    public Rectangle OverlayBounds
    {
        get => lazy.Get<Rectangle>();
        set => lazy.Set(value);
    }

    public Color BorderColor
    {
        get => lazy.Get<Color>();
        set => lazy.Set(value);
    }

    public Color BackgroundColor
    {
        get => lazy.Get<Color>();
        set => lazy.Set(value);
    }
    
    /// <summary>
    /// Get-only here; EnterEditMode writes it through the lazy store by property name.
    /// </summary>
    public AnnotatedBoolean IsInEditMode => lazy.Get<AnnotatedBoolean>();

    public double BorderThickness
    {
        get => lazy.Get<double>();
        set => lazy.Set(value);
    }

    public double EffectiveOpacity
    {
        get => lazy.Get<double>();
        set => lazy.Set(value);
    }

    public double Opacity
    {
        get => lazy.Get<double>();
        set => lazy.Set(value);
    }

    /// <summary>
    /// When null, ScaleOverlay falls back to the aspect ratio of the overlay's current bounds.
    /// </summary>
    public double? TargetAspectRatio
    {
        get => lazy.Get<double?>();
        set => lazy.Set(value);
    }

    public bool IsClickThrough
    {
        get => lazy.Get<bool>();
        set => lazy.Set(value);
    }

    public bool MaintainAspectRatio
    {
        get => lazy.Get<bool>();
        set => lazy.Set(value);
    }

    public bool IsFocusable
    {
        get => lazy.Get<bool>();
        protected set => lazy.Set(value);
    }

    public bool EnableHeader
    {
        get => lazy.Get<bool>();
        set => lazy.Set(value);
    }

    public bool ShowInTaskbar
    {
        get => lazy.Get<bool>();
        protected set => lazy.Set(value);
    }

    /// <summary>
    /// ScaleOverlay adds this to the scaled thumbnail size before capping the result at the source
    /// window size.
    /// </summary>
    public Size MinSize
    {
        get => lazy.Get<Size>();
        protected set => lazy.Set(value);
    }

    public Size MaxSize
    {
        get => lazy.Get<Size>();
        protected set => lazy.Set(value);
    }

    public string Title
    {
        get => lazy.Get<string>();
        set => lazy.Set(value);
    }

    public IOverlayViewModel Overlay
    {
        get => lazy.Get<IOverlayViewModel>();
        set => lazy.Set(value);
    }

    public IObservable<KeyEventArgs> WhenPreviewKeyDown
    {
        get => lazy.GetObservableEvent<KeyEventArgs>(nameof(WhenPreviewKeyDown));
        set => lazy.SetObservableEvent(nameof(WhenPreviewKeyDown), value);
    }

    public IAuraModelController AuraModelController
    {
        get => lazy.Get<IAuraModelController>();
        set => lazy.Set(value);
    }

    public Size ThumbnailSize
    {
        get => lazy.Get<Size>();
        set => lazy.Set(value);
    }

    public Size SourceWindowSize
    {
        get => lazy.Get<Size>();
        set => lazy.Set(value);
    }
    
    public ICommand SetClickThroughCommand => lazy.GetCommand(
        () =>
        {
            // XOR with true flips the value, and ToggleWindowLockCommand uses the same idiom for
            // IsLocked.
            IsClickThrough ^= true;
        });

    /// <summary>
    /// This command and CloseCommand both do nothing but await AuraModelController.Disable.
    /// </summary>
    public ICommand UnloadAuraCommand => lazy.GetCommand(async () => await AuraModelController.Disable());

    public ICommand CloseCommand => lazy.GetCommand(async () =>
        {
             await AuraModelController.Disable();
        });

    public ICommand LockWindowCommand => lazy.GetCommand(() => IsLocked = true);

    public ICommand UnlockWindowCommand => lazy.GetCommand(() => IsLocked = false);

    public ICommand FitOverlayCommand => lazy.GetCommand(() =>
    {
        var overlay = Overlay;
        if (overlay == null)
        {
            Log.Debug($"[{nameof(IAuraOverlayWindowViewModel)}] Cannot fit overlay, no Overlay");
            return;
        }

        // The fit ratio comes from this object's SourceWindowSize and ThumbnailSize, while
        // ScaleOverlay caps against the overlay's own SourceWindowSize.
        var sourceWindowSize = SourceWindowSize;
        if (sourceWindowSize.IsEmpty)
        {
            Log.Debug($"[{nameof(IAuraOverlayWindowViewModel)}] Cannot fit overlay - no source window provided");
            return;
        }

        Log.Debug($"[{nameof(IAuraOverlayWindowViewModel)}] Fitting overlay on source window, size: {sourceWindowSize}");
        ScaleOverlay(OverlayExtensions.GetScaleRatioToFit(sourceWindowSize, ThumbnailSize, true));
    });

    public ICommand ToggleWindowLockCommand => lazy.GetCommand(() => IsLocked ^= true);

    public double? ScaleRatioHalf => lazy.Get<double?>();

    public double? ScaleRatioQuarter => lazy.Get<double?>();

    public double? ScaleRatioActual => lazy.Get<double?>();

    public double? ScaleRatioDouble => lazy.Get<double?>();

    public BinaryResourceRef IconData
    {
        get => lazy.Get<BinaryResourceRef>();
        set => lazy.Set(value);
    }

    [NotNull]
    protected IDisposable EnterEditMode()
    {
        // Wrap edits in a using block, because disposing the returned handle writes false. Calls
        // are not counted, so disposing any handle ends edit mode even while another handle is
        // still held.
        lazy.Set(new AnnotatedBoolean(true, this), nameof(IsInEditMode));
        return Disposable.Create(() => lazy.Set(new AnnotatedBoolean(false, this), nameof(IsInEditMode)));
    }
    
    public void ScaleOverlay(double scaleRatio)
    {
        var overlay = Overlay;
        if (overlay == null)
        {
            Log.Debug($"[{nameof(IAuraOverlayWindowViewModel)}] Cannot set overlay size - no overlay");
            return;
        }

        // The sign is dropped, so a ratio of -0.5 scales exactly like 0.5.
        var absoluteRatio = Math.Abs(scaleRatio);
        Log.Debug($"[{nameof(IAuraOverlayWindowViewModel)}] Scaling overlay, target ratio: {scaleRatio}" +
                           $"{Environment.NewLine}Overlay Bounds: {overlay.Bounds}" +
                           $"{Environment.NewLine}Overlay Thumbnail: {overlay.ThumbnailSize}" +
                           $"{Environment.NewLine}Source Size: {overlay.SourceWindowSize}");
        // Example: MinSize 20x10, a 400x300 thumbnail and ratio 0.5 give 220x160 before capping.
        // The int cast truncates, so ratio 0.333 on a width of 400 gives 133.
        var newWidth = MinSize.Width + (int) (overlay.ThumbnailSize.Width * absoluteRatio);
        var newHeigth = MinSize.Height + (int) (overlay.ThumbnailSize.Height * absoluteRatio);

        // Each axis is capped on its own, so capping only one axis changes the width-to-height
        // ratio.
        if (newWidth > overlay.SourceWindowSize.Width)
        {
            newWidth = overlay.SourceWindowSize.Width;
        }

        if (newHeigth > overlay.SourceWindowSize.Height)
        {
            newHeigth = overlay.SourceWindowSize.Height;
        }

        if (MaintainAspectRatio)
        {
            // An explicit TargetAspectRatio takes precedence. FitAspectRatioIntoSize receives the
            // size after capping.
            var aspectRatio = TargetAspectRatio ?? overlay.Bounds.Size.GetAspectRatio();
            double width, height;
            var fitAnswer = Extensions.FitAspectRatioIntoSize(aspectRatio, new Size(newWidth, newHeigth), true);
            width = fitAnswer.Width;
            height = fitAnswer.Height;
            Log.Debug($"[{nameof(IAuraOverlayWindowViewModel)}] Maintaining aspect ratio, Target AR: {aspectRatio}, Source size: {newWidth}x{newHeigth}, New size: {width}x{height}");
            // The casts truncate any fraction of the fitted size.
            newWidth = (int)width;
            newHeigth = (int)height;
        }

        // This shifts the origin by half the size change so that the centre stays in place. Bounds
        // is read before Width and Height are assigned below, so these lines must stay ahead of
        // those assignments. Example: a width going from 300 to 250 moves X by +25, and 301 to 250
        // gives 25.5, which rounds away from zero to 26.
        overlay.X += (int)Math.Round((overlay.Bounds.Size.Width - newWidth) / 2.0, MidpointRounding.AwayFromZero);
        overlay.Y += (int)Math.Round((overlay.Bounds.Size.Height - newHeigth) / 2.0, MidpointRounding.AwayFromZero);

        overlay.Width = newWidth;
        overlay.Height = newHeigth;
        Log.Debug($"[{nameof(IAuraOverlayWindowViewModel)}] Overlay resized, result bounds: {overlay.Bounds}, source: {overlay.SourceWindowSize}");
    }
}

/// <inheritdoc />
public abstract class AuraOverlayContentBase<TSource> : AuraOverlayContentBase,
    IAuraOverlayContent
    where TSource : class, IAuraOverlay
{
    public TSource Parent { get; } 
}
