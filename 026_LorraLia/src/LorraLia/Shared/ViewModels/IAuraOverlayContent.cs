/*
 * Lockable, disposable reactive contract for the content of an aura overlay. It covers bounds,
 * colors, opacity, border, aspect ratio, click-through, header, title and icon, plus the owning
 * overlay and the aura model controller.
 */
using System.Drawing;
using LorraLia.Shared.Model;
using TordaLor.Modularity;
using TordaLor.Native;
using TordaLor.Scaffolding;
using Color = System.Windows.Media.Color;

namespace LorraLia.Shared.ViewModels;

public interface IAuraOverlayContent : IDisposableReactiveObject, ICanBeLocked
{
    bool IsInitialized { get; }

    Rectangle OverlayBounds { get; set; }

    /// <summary>
    /// Color here is the WPF media color through the alias above, while Rectangle and Size come
    /// from System.Drawing.
    /// </summary>
    Color BorderColor { get; set; }

    Color BackgroundColor { get; set; }

    AnnotatedBoolean IsInEditMode { get; }

    /// <summary>
    /// EffectiveOpacity and Opacity are separate settable properties, and this contract does not
    /// define how they relate.
    /// </summary>
    double EffectiveOpacity { get; set; }

    double Opacity { get; set; }

    double BorderThickness { get; set; }

    double? TargetAspectRatio { get; set; }

    bool IsClickThrough { get; set; }

    bool MaintainAspectRatio { get; set; }

    bool MovableIfLocked { get; }

    Size MinSize { get; }

    Size MaxSize { get; }

    bool IsFocusable { get; }

    bool ShowInTaskbar { get; }

    bool EnableHeader { get; set; }

    string Title { get; set; }

    IOverlayViewModel Overlay { get; set; }

    IAuraModelController AuraModelController { get; set; }
    
    BinaryResourceRef IconData { get; set; }
}
