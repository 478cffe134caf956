/*
 * Contract that adds overlay settings to the base aura properties: placement, border, background,
 * click-through, thumbnail opacity, aspect-ratio locking and an ignore flag, each readable and
 * writable.
 */
using System.Windows.Media;
using LorraLia.Shared;
using LorraLia.Shared.Model;

namespace LorraLia.Controls.Overlay.Models
{
    public interface IAuraOverlayProperties : IAuraProperties
    {
        bool IsIgnored { get; set; }

        ComplexPositionProperties OverlayPosition { get; set; }

        double BorderThickness { get; set; }

        Color BorderColor { get; set; }

        Color BackgroundColor { get; set; }

        bool IsClickThrough { get; set; }

        double ThumbnailOpacity { get; set; }

        bool MaintainAspectRatio { get; set; }
    }
}
