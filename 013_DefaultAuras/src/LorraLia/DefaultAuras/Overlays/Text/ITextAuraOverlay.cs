/*
 * Text overlay contract that can be locked, with settable content, font size and color, outline
 * color and thickness, size-to-fit flag, and region anchor.
 */
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Overlays;
using TordaLor.Native;
using SixLabors.ImageSharp;
using Color = SixLabors.ImageSharp.Color;

namespace LorraLia.DefaultAuras.Overlays.Text;

public interface ITextAuraOverlay : IAuraOverlay, ICanBeLocked
{
    string Content { get; set; }
    double FontSize { get; set; }
    Color FontColor { get; set; }
    bool SizeToFit { get; set; }
    RegionAnchorType AnchorType { get; set; }
    Color OutlineColor { get; set; }
    double OutlineThickness { get; set; }
}
