/*
 * Settings contract for an aura overlay: position, border and background, click-through, opacity,
 * title, window type and icon, topmost, locking and size limits.
 */
using LorraLia.Shared.Model;
using TordaLor.Modularity;
using SixLabors.ImageSharp;

namespace LorraLia.Shared.Overlays;

public interface IAuraOverlayProperties : IAuraProperties
{
    public bool IsIgnored { get; set; }

    public bool IsMinimized { get; set; }

    ComplexPositionProperties OverlayPosition { get; set; }

    double BorderThickness { get; set; }
    /// <summary>
    /// Color is the SixLabors.ImageSharp type from the using directive above.
    /// </summary>
    Color BorderColor { get; set; }

    Color BackgroundColor { get; set; }

    bool IsClickThrough { get; set; }

    double ThumbnailOpacity { get; set; }

    bool MaintainAspectRatio { get; set; }

    string Title { get; set; }

    AuraOverlayWindowType WindowType { get; set; }

    BinaryResourceRef WindowIcon { get; set; }

    bool Topmost { get; set; }

    bool MovableIfLocked { get; set; }

    bool IsLocked { get; set; }

    /// <summary>
    /// Size is also the ImageSharp type, a pair of integer width and height.
    /// </summary>
    Size MinSize { get; set; }

    Size MaxSize { get; set; }
}
