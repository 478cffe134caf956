/*
 * Abstract record that supplies defaults for overlay settings, so each derived record starts with
 * its own position object, blue border and background colours, and a fully opaque thumbnail.
 */
using System.Windows.Media;
using LorraLia.Shared.Model;

namespace LorraLia.Controls.Overlay.Models
{
    public abstract record AuraOverlayPropertiesBase : AuraPropertiesBase, IAuraOverlayProperties
    {
        /// <summary>
        /// Each new instance creates its own position object instead of sharing one.
        /// </summary>
        public ComplexPositionProperties OverlayPosition { get; set; } = new();

        public double BorderThickness { get; set; }

        public Color BorderColor { get; set; } = Colors.DarkBlue;

        public Color BackgroundColor { get; set; } = Colors.CadetBlue;

        public bool IsClickThrough { get; set; }

        public double ThumbnailOpacity { get; set; } = 1;

        public bool IsIgnored { get; set; }

        public bool MaintainAspectRatio { get; set; }
    }
}
