/*
 * An overlay entity that can be locked. It carries a position model and ImageSharp border and
 * background colors. Its window behaviour covers opacity, click-through, topmost, taskbar and
 * header. It also has a title, an icon resource, an aspect-ratio flag, and size limits.
 */
using LorraLia.Shared.Model;
using TordaLor.Modularity;
using TordaLor.Native;
using SixLabors.ImageSharp;

namespace LorraLia.Shared.Overlays;

public interface IAuraOverlay : IAuraEntity, ICanBeLocked
{
    IComplexPositionModel OverlayPosition { get; }
    Color BorderColor { get; set; }
    Color BackgroundColor { get; set; }
    double Opacity { get; set; }
    double BorderThickness { get; set; }
    bool IsClickThrough { get; set; }
    bool ShowInTaskbar { get; }
    bool MovableIfLocked { get; set; }
    AuraOverlayWindowType WindowType { get; set; }
    bool EnableHeader { get; }
    bool Topmost { get; set; }
    string Title { get; set; }
    BinaryResourceRef WindowIconData { get; set; }
    bool MaintainAspectRatio { get; set; }
    /// <summary>
    /// Sizes use System.Drawing types, while the colors above use SixLabors.ImageSharp.Color.
    /// </summary>
    System.Drawing.Size MinSize { get; set; }
    System.Drawing.Size MaxSize { get; set; }
    IAuraModelController AuraModelController { get; set; }
}
