/*
 * Holds the shared settings of an overlay window on top of AuraPropertiesBase: position, border
 * and background colors, opacity, title, window type and icon, lock and topmost flags, and size
 * limits. Equality and hashing cover the base state plus every one of these settings, so two
 * overlay records are equal only when all of them match. ToString gives a short type-and-id line,
 * while PrintMembers appends a longer list of settings to the base member dump.
 */
using System;
using System.Text;
using LorraLia.Shared.Model;
using TordaLor.Modularity;
using SixLabors.ImageSharp;

namespace LorraLia.Shared.Overlays;

public abstract record AuraOverlayPropertiesBase : AuraPropertiesBase, IAuraOverlayProperties
{
    public const int AuraOverlayOverhaulVersion = 2;

    public ComplexPositionProperties OverlayPosition { get; set; }

    public double BorderThickness { get; set; }

    public Color BorderColor { get; set; }

    public Color BackgroundColor { get; set; }

    public bool IsClickThrough { get; set; }

    /// <summary>
    /// PrintMembers prints this value under the label Transparency.
    /// </summary>
    public double ThumbnailOpacity { get; set; }

    public bool IsMinimized { get; set; }

    public bool IsIgnored { get; set; }

    public bool MaintainAspectRatio { get; set; }

    public string Title { get; set; }

    public AuraOverlayWindowType WindowType { get; set; }

    public BinaryResourceRef WindowIcon { get; set; }

    public bool Topmost { get; set; }

    public bool MovableIfLocked { get; set; }

    public bool IsLocked { get; set; }

    public Size MinSize { get; set; }

    public Size MaxSize { get; set; }

    /// <summary>
    /// Replaces the default record text with the runtime type and Id. A derived record without its
    /// own ToString gets the language's synthesized one, which calls PrintMembers.
    /// </summary>
    public override string ToString()
    {
        return $"Overlay config (type {GetType()}, id: {Id})";
    }

    protected override bool PrintMembers(StringBuilder builder)
    {
        // Each appended entry starts with a comma, which assumes the base already wrote at least
        // one member. When the base reports none, this method writes nothing and returns false as
        // well.
        if (!base.PrintMembers(builder))
        {
            return false;
        }
        
        builder.Append($", Id: {Id}");
        builder.Append($", IsClickThrough: {IsClickThrough}");
        builder.Append($", IsIgnored: {IsIgnored}");
        builder.Append($", Title: {Title}");
        builder.Append($", Topmost: {Topmost}");
        builder.Append($", IsMinimized: {IsMinimized}");
        builder.Append($", MaintainAspectRatio: {MaintainAspectRatio}");
        builder.Append($", OverlayPosition: {OverlayPosition}");
        builder.Append($", WindowType: {WindowType}");
        builder.Append($", WindowIcon: {WindowIcon}");
        builder.Append($", MovableIfLocked: {MovableIfLocked}");
        builder.Append($", Transparency: {ThumbnailOpacity}");
        builder.Append($", BorderThickness: {BorderThickness}");
        builder.Append($", BorderColor: {BorderColor}");
        builder.Append($", BackgroundColor: {BackgroundColor}");
        return true;
    }

    /// <summary>
    /// Compares the base state first, then all seventeen settings. Title uses ordinal string
    /// equality, and the doubles use Equals, under which NaN equals NaN.
    /// </summary>
    public virtual bool Equals(AuraOverlayPropertiesBase other)
    {
        return base.Equals(other) && OverlayPosition.Equals(other.OverlayPosition) &&
               BorderThickness.Equals(other.BorderThickness) && BorderColor.Equals(other.BorderColor) &&
               BackgroundColor.Equals(other.BackgroundColor) && IsClickThrough == other.IsClickThrough &&
               ThumbnailOpacity.Equals(other.ThumbnailOpacity) && IsMinimized == other.IsMinimized &&
               IsIgnored == other.IsIgnored && MaintainAspectRatio == other.MaintainAspectRatio &&
               Title == other.Title && WindowType == other.WindowType && WindowIcon == other.WindowIcon &&
               Topmost == other.Topmost && MovableIfLocked == other.MovableIfLocked && IsLocked == other.IsLocked &&
               MinSize == other.MinSize && MaxSize == other.MaxSize;
    }

    public override int GetHashCode()
    {
        // unchecked lets the multiplications wrap on overflow instead of throwing in a checked
        // build.
        unchecked
        {
            var hashCode1 = base.GetHashCode();
            var hashCode2 = OverlayPosition.GetHashCode();
            var hashCode3 = BorderThickness.GetHashCode();
            var hashCode4 = BorderColor.GetHashCode();
            var hashCode5 = BackgroundColor.GetHashCode();
            var hashCode6 = IsClickThrough.GetHashCode();
            var hashCode7 = ThumbnailOpacity.GetHashCode();
            var hashCode8 = IsMinimized.GetHashCode();
            var hashCode9 = IsIgnored.GetHashCode();
            var hashCode10 = MaintainAspectRatio.GetHashCode();
            // A null Title hashes as 0, which matches Equals, where two null titles count as
            // equal.
            var hashCode11 = Title != null ? Title.GetHashCode() : 0;
            var hashCode12 = WindowType.GetHashCode();
            var hashCode13 = WindowIcon.GetHashCode();
            var hashCode14 = Topmost.GetHashCode();
            var hashCode15 = MovableIfLocked.GetHashCode();
            var hashCode16 = MinSize.GetHashCode();
            var hashCode17 = MaxSize.GetHashCode();
            var hashCode18 = IsLocked.GetHashCode();
            // Each step multiplies the running hash by 397 and XORs in the next value, so the
            // order of the values matters. For example, hashes 1 and 2 combine to 1 * 397 ^ 2 =
            // 399.
            return ((((((((((((((((hashCode1 * 397 ^ hashCode2) * 397 ^ hashCode3) * 397 ^ hashCode4) * 397 ^
                                     hashCode5) * 397 ^ hashCode6) * 397 ^ hashCode7) * 397 ^
                                 hashCode8) * 397 ^ hashCode9) * 397 ^ hashCode10) * 397 ^ hashCode11) * 397 ^
                             hashCode12) * 397 ^ hashCode13) * 397 ^ hashCode14) * 397 ^ hashCode15) * 397 ^
                         hashCode16) * 397 ^ hashCode17) * 397 ^ hashCode18;
        }
    }
}
