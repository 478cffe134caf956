/*
 * Turns an anchor into a rectangle derived from the input bounds. X and Y become the left or right
 * edge and the top or bottom edge that the anchor names. A side that lies along an anchored edge
 * keeps half its input length, with integer division, and every other side becomes zero. Each
 * result goes through RoundInside. Example: input (10,20,100,50) with Right gives (110,20,0,25),
 * and Center gives (10,20,50,25), keeping the origin rather than moving it to the middle.
 */
using System;
using System.Drawing;
using LorraLia.Shared.Model;
using TordaLor.UI;

namespace LorraLia.Controls.Services.Regions;
/// <summary>
/// aligns output on input
/// </summary>
public static class ContentAnchorOffsetCalculator
{
    /// <summary>
    /// This is the list that EnsureSupported checks. A value added here also needs a case in the
    /// switch below, or it reaches the default branch and throws.
    /// </summary>
    public static readonly RegionAnchorType[] KnownAnchorTypes = new[]
    {
        RegionAnchorType.Center,
        RegionAnchorType.Left,
        RegionAnchorType.Right,
        RegionAnchorType.Top,
        RegionAnchorType.Bottom,
        RegionAnchorType.TopLeft,
        RegionAnchorType.BottomLeft,
        RegionAnchorType.TopRight,
        RegionAnchorType.BottomRight
    };

    public static Rectangle CalculateOffset(RegionAnchorType anchorType, Rectangle inputBounds)
    {
        anchorType.EnsureSupported(KnownAnchorTypes);

        switch (anchorType)
        {
            // Center keeps the input origin and halves both sides, so a width of 101 becomes 50.
            case RegionAnchorType.Center:
                return new Rectangle(
                    inputBounds.X,
                    inputBounds.Y,
                    inputBounds.Width / 2,
                    inputBounds.Height / 2).RoundInside();
            case RegionAnchorType.Left:
                return new Rectangle(
                    inputBounds.X,
                    inputBounds.Y,
                    0,
                    inputBounds.Height / 2).RoundInside();
            case RegionAnchorType.Right:
                // Right and the right-hand corners move X to the input's right edge, which is X
                // plus Width.
                return new Rectangle(
                    inputBounds.X + inputBounds.Width,
                    inputBounds.Y,
                    0,
                    inputBounds.Height / 2).RoundInside();
            case RegionAnchorType.Top:
                return new Rectangle(
                    inputBounds.X,
                    inputBounds.Y,
                    inputBounds.Width / 2,
                    0).RoundInside();
            case RegionAnchorType.Bottom:
                // Bottom and the bottom corners move Y to the input's lower edge, which is Y plus
                // Height.
                return new Rectangle(
                    inputBounds.X,
                    inputBounds.Y + inputBounds.Height,
                    inputBounds.Width / 2,
                    0).RoundInside();
            case RegionAnchorType.TopLeft:
                // Corner anchors collapse to a zero-size point on the matching corner.
                return new Rectangle(
                    inputBounds.X,
                    inputBounds.Y,
                    0,
                    0).RoundInside();
            case RegionAnchorType.TopRight:
                return new Rectangle(
                    inputBounds.X + inputBounds.Width,
                    inputBounds.Y,
                    0,
                    0).RoundInside();
            case RegionAnchorType.BottomLeft:
                return new Rectangle(
                    inputBounds.X,
                    inputBounds.Y + inputBounds.Height,
                    0,
                    0).RoundInside();
            case RegionAnchorType.BottomRight:
                return new Rectangle(
                    inputBounds.X + inputBounds.Width,
                    inputBounds.Y + inputBounds.Height,
                    0,
                    0).RoundInside();
            default:
                throw new ArgumentOutOfRangeException(nameof(anchorType), anchorType, null);
        }
    }
}
