using LorraLia.Controls.Overlay.Models;
using LorraLia.Shared.Model;
using Color = SixLabors.ImageSharp.Color;

namespace LorraLia.DefaultAuras.Overlays.Text;

/// <summary>
/// Overlay that shows a text; its font, outline and anchor are stored in OverlayTextCoreProperties.
/// </summary>
internal sealed class TextAuraOverlay : AuraOverlayBase<OverlayTextCoreProperties>, ITextAuraOverlay
{
    private string content;
    private double fontSize;
    private Color fontColor;
    private bool sizeToFit;
    private RegionAnchorType anchorType;
    private Color outlineColor;
    private double outlineThickness;

    [AuraProperty]
    public string Content
    {
        get => content;
        set => RaiseAndSetIfChanged(ref content, value);
    }

    [AuraProperty]
    public double FontSize
    {
        get => fontSize;
        set => RaiseAndSetIfChanged(ref fontSize, value);
    }

    [AuraProperty]
    public Color FontColor
    {
        get => fontColor;
        set => RaiseAndSetIfChanged(ref fontColor, value);
    }

    [AuraProperty]
    public bool SizeToFit
    {
        get => sizeToFit;
        set => RaiseAndSetIfChanged(ref sizeToFit, value);
    }

    [AuraProperty]
    public RegionAnchorType AnchorType
    {
        get => anchorType;
        set => RaiseAndSetIfChanged(ref anchorType, value);
    }

    [AuraProperty]
    public Color OutlineColor
    {
        get => outlineColor;
        set => RaiseAndSetIfChanged(ref outlineColor, value);
    }

    [AuraProperty]
    public double OutlineThickness
    {
        get => outlineThickness;
        set => RaiseAndSetIfChanged(ref outlineThickness, value);
    }

    protected override void VisitLoad(OverlayTextCoreProperties source)
    {
        base.VisitLoad(source);
        Content = source.Text;
        FontSize = source.FontSize;
        FontColor = source.FontColor;
        SizeToFit = source.SizeToFit;
        AnchorType = source.AnchorType;
        OutlineColor = source.OutlineColor;
        OutlineThickness = source.OutlineThickness;
    }

    protected override void VisitSave(OverlayTextCoreProperties target)
    {
        base.VisitSave(target);
        target.Text = Content;
        target.FontSize = FontSize;
        target.FontColor = FontColor;
        target.SizeToFit = SizeToFit;
        target.AnchorType = AnchorType;
        target.OutlineColor = OutlineColor;
        target.OutlineThickness = OutlineThickness;
    }
}
