/*
 * Moves a rectangle's origin to the centre of the input bounds and sets its size by anchor. The
 * width becomes half the input width when a left anchor has X above zero or a right anchor has X
 * below zero; otherwise it is zero. The height follows the same rule with Y for top and bottom
 * anchors. Center always yields a zero-size point. Unlike the content calculator, no
 * supported-type check runs first, so any unlisted value reaches the default branch and throws.
 */
using System;
using System.Drawing;
using LorraLia.Shared.Model;
using TordaLor.UI;

namespace LorraLia.Controls.Services.Regions;
/// <summary>
/// moves input where it belongs based on anchor
/// </summary>
public static class PositionAnchorOffsetCalculator
{
    public static Rectangle CalculateOffset(RegionAnchorType anchorType, Rectangle inputBounds)
    {
        switch (anchorType)
        {
            case RegionAnchorType.Center:
                return new Rectangle(
                    inputBounds.X + inputBounds.Width / 2,
                    inputBounds.Y + inputBounds.Height / 2,
                   0,
                    0).RoundInside();
            case RegionAnchorType.Left:
                // With X exactly zero, both left and right anchors get zero width.
                return new Rectangle(
                    inputBounds.X + inputBounds.Width / 2,
                    inputBounds.Y + inputBounds.Height / 2,
                    inputBounds.X > 0 ? inputBounds.Width / 2 : 0,
                    0).RoundInside();
            case RegionAnchorType.Right:
                return new Rectangle(
                    inputBounds.X + inputBounds.Width / 2,
                    inputBounds.Y + inputBounds.Height / 2,
                    inputBounds.X < 0 ? inputBounds.Width / 2 : 0,
                    0).RoundInside();
            case RegionAnchorType.Top:
                return new Rectangle(
                    inputBounds.X + inputBounds.Width / 2,
                    inputBounds.Y + inputBounds.Height / 2,
                    0,
                    inputBounds.Y > 0 ? inputBounds.Height / 2 : 0).RoundInside();
            case RegionAnchorType.Bottom:
                return new Rectangle(
                    inputBounds.X + inputBounds.Width / 2,
                    inputBounds.Y + inputBounds.Height / 2,
                    0,
                    inputBounds.Y < 0 ? inputBounds.Height / 2 : 0).RoundInside();
            case RegionAnchorType.TopLeft:
                return new Rectangle(
                    inputBounds.X + inputBounds.Width / 2,
                    inputBounds.Y + inputBounds.Height / 2,
                    inputBounds.X > 0 ? inputBounds.Width / 2 : 0,
                    inputBounds.Y > 0 ? inputBounds.Height / 2 : 0).RoundInside();
            case RegionAnchorType.TopRight:
                // Example: (-40,10,100,60) with TopRight gives origin (10,40); X is below zero, so
                // the width is 50, and Y is above zero, so the height is 30.
                return new Rectangle(
                    inputBounds.X + inputBounds.Width / 2,
                    inputBounds.Y + inputBounds.Height / 2,
                    inputBounds.X < 0 ? inputBounds.Width / 2 : 0,
                    inputBounds.Y > 0 ? inputBounds.Height / 2 : 0).RoundInside();
            case RegionAnchorType.BottomLeft:
                return new Rectangle(
                    inputBounds.X + inputBounds.Width / 2,
                    inputBounds.Y + inputBounds.Height / 2,
                    inputBounds.X > 0 ? inputBounds.Width / 2 : 0,
                    inputBounds.Y < 0 ? inputBounds.Height / 2 : 0).RoundInside();
            case RegionAnchorType.BottomRight:
                return new Rectangle(
                    inputBounds.X + inputBounds.Width / 2,
                    inputBounds.Y + inputBounds.Height / 2,
                    inputBounds.X < 0 ? inputBounds.Width / 2 : 0,
                    inputBounds.Y < 0 ? inputBounds.Height / 2 : 0).RoundInside();
            default:
                // This is the only guard against unknown anchor values here.
                throw new ArgumentOutOfRangeException(nameof(anchorType), anchorType, null);
        }
    }
}
