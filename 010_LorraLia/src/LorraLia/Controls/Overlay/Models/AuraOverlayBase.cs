/*
 * Base for overlay models that hold appearance and window settings as plain properties and map
 * them to and from a TProperties record. VisitSave copies the settings and the position's
 * properties into the record, and VisitLoad reads the same fields back, so a save followed by a
 * load restores those values. The position model and shared services arrive through Unity property
 * injection. The position's init accessor links the position to the overlay, which is why loading
 * writes into the existing position instead of replacing it.
 */
using System.ComponentModel.DataAnnotations;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Overlays;
using LorraLia.Shared.Scaffolding;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using JetBrains.Annotations;
using TordaLor.Bindings;
using TordaLor.Converters;
using TordaLor.Modularity;
using TordaLor.Native;
using TordaLor.Scaffolding;
using TordaLor.Services;
using Unity;
using Color = SixLabors.ImageSharp.Color;
using Size = System.Drawing.Size;
using LogManager = log4net.LogManager;

namespace LorraLia.Controls.Overlay.Models;

/// <summary>
/// TProperties must be a class with a parameterless constructor that implements
/// IAuraOverlayProperties, because the save and load visitors read and write its fields directly.
/// </summary>
public abstract class AuraOverlayBase<TProperties> : AuraObjectBase<TProperties>,
    IAuraOverlay, ICanBeLocked,
    IDisposableReactiveObject
    where TProperties : class, IAuraOverlayProperties, new()
{
    private bool isLocked;
    private bool isUnlockable;
    /// <summary>
    /// Backs both IsMinimized and ShowInTaskbar; ShowInTaskbar reads as the negation of this field.
    /// </summary>
    private bool isMinimized;
    private IComplexPositionModel overlayPosition;
    
    public bool IsLoaded
    {
        get;
        set;
    }

    /// <summary>
    /// Hides the base member but reads and writes the same base value, so both names stay in step.
    /// </summary>
    public new string Name
    {
        get { return base.Name; }
        set { base.Name = value; }
    }

    public new string Description
    {
        get { return base.Description; }
        set { base.Description = value; }
    }

    public string NameSuffix { get; protected set; }

    public AnnotatedBoolean IsVisible { get; }

    public bool IsLocked
    {
        get => isLocked;
        set => isLocked = value;
    }

    public bool IsUnlockable
    {
        get => isUnlockable;
    }

    public bool IsFocused { get; }

    public Color BorderColor
    {
        get;
        set;
    }

    public Color BackgroundColor
    {
        get;
        set;
    }

    [AuraProperty]
    public double Opacity
    {
        get;
        set;
    }

    [AuraProperty]
    public double BorderThickness
    {
        get;
        set;
    }

    [AuraProperty]
    public bool IsClickThrough
    {
        get;
        set;
    }

    [AuraProperty]
    public AuraOverlayWindowType WindowType
    {
        get;
        set;
    }

    [AuraProperty]
    public bool Topmost
    {
        get;
        set;
    }

    [AuraProperty]
    public bool MovableIfLocked
    {
        get;
        set;
    }

    /// <summary>
    /// Derived, not stored: when IsMinimized is true this returns false, and the reverse.
    /// </summary>
    public bool ShowInTaskbar
    {
        get => !isMinimized;
    }

    public bool EnableHeader { get; protected set; }

    public string Title
    {
        get;
        set;
    }
    
    [AuraProperty]
    public bool MaintainAspectRatio
    {
        get;
        set;
    }

    public IAuraModelController AuraModelController { get; set; }

    [AuraProperty]
    public bool IsMinimized
    {
        get => isMinimized;
        set => isMinimized = value;
    }

    [AuraProperty]
    public bool IsIgnored
    {
        get;
        set;
    }

    [AuraProperty]
    public Size MinSize
    {
        get;
        set;
    }

    [AuraProperty]
    public Size MaxSize
    {
        get;
        set;
    }

    [AuraProperty]
    public BinaryResourceRef WindowIconData
    {
        get;
        set;
    }

    /// <summary>
    /// Only these eleven values and the position are persisted; size limits, icon, ignore state, title and
    /// visibility are not written here.
    /// </summary>
    protected override void VisitSave(TProperties target)
    {
        // Opacity is stored under the record's ThumbnailOpacity field, and VisitLoad maps it back
        // the same way.
        target.BorderColor = BorderColor;
        target.BorderThickness = BorderThickness;
        target.BackgroundColor = BackgroundColor;
        target.ThumbnailOpacity = Opacity;
        target.IsClickThrough = IsClickThrough;
        target.WindowType = WindowType;
        target.Topmost = Topmost;
        target.MovableIfLocked = MovableIfLocked;
        target.IsLocked = IsLocked;
        target.MaintainAspectRatio = MaintainAspectRatio;
        target.IsMinimized = IsMinimized;
        // If no position model has been injected, the record gets a null position.
        target.OverlayPosition = OverlayPosition?.Properties;
    }

    protected override void VisitLoad(TProperties source)
    {
        BorderColor = source.BorderColor;
        BorderThickness = source.BorderThickness;
        BackgroundColor = source.BackgroundColor;
        Opacity = source.ThumbnailOpacity;
        IsClickThrough = source.IsClickThrough;
        WindowType = source.WindowType;
        Topmost = source.Topmost;
        MovableIfLocked = source.MovableIfLocked;
        IsLocked = source.IsLocked;
        MaintainAspectRatio = source.MaintainAspectRatio;
        IsMinimized = source.IsMinimized;
        // A record without a position leaves the current position untouched. OverlayPosition
        // itself is dereferenced without a check, so the position must already be injected before
        // a record that carries one is loaded.
        if (source.OverlayPosition != null)
        {
            // Writes into the injected instance rather than replacing it. The property is
            // init-only, and the subscription set up in its initializer stays attached to this
            // instance.
            OverlayPosition.Properties = source.OverlayPosition;
        }
    }

    /// <summary>
    /// Filled by Unity property injection. The init accessor allows the value to be set only during
    /// object initialization or injection, so the context link and change subscription below run
    /// once.
    /// </summary>
    [Dependency]
    public IComplexPositionModel OverlayPosition
    {
        get => overlayPosition;
        init
        {
            // The position shares the overlay's context (its linked auras are looked up there) and a move is saved
            // with the overlay.
            overlayPosition = value;
            // The injected value must be non-null, because it is dereferenced here before any
            // subscription is made.
            value.InheritContext(this);
            RaisePropertiesWhen(value.PropertiesChanges);
        }
    }

    [Dependency]
    public IEyeSharedServices SharedServices { get; init; }

    [Dependency]
    public IApplicationAccessor AppAccessor { get; init; }

    /// <summary>
    /// The named registrations "Main" and "OverlayWindow" make the container supply two distinct
    /// IWindowTracker registrations to these two properties.
    /// </summary>
    [Dependency("Main")]
    public IWindowTracker MainWindowTracker { get; init; }

    [Dependency("OverlayWindow")]
    public IWindowTracker OverlayWindowTracker { get; init; }
}
