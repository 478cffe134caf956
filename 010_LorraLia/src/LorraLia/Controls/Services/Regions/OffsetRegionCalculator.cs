/*
 * Applies an offset rectangle to a region. CalculateOutput moves X and Y by the offset position
 * less half the input size and grows the size by the offset size, rounding midpoints away from
 * zero. CalculateInput subtracts the offset position and size and adds half the offset size.
 * Example: input (100,100,40,20) with offset (5,5,10,10) gives output (85,95,50,30).
 */
using System;
using System.Drawing;
using TordaLor.UI;

namespace LorraLia.Controls.Services.Regions;

public static class OffsetRegionCalculator
{
    public static Rectangle CalculateInput(Rectangle output, Rectangle offset)
    {
        // A half-pixel result such as 2.5 rounds to 3, and -2.5 rounds to -3.
        return new Rectangle(
            (int)Math.Round(output.X - offset.X + (double)offset.Width / 2, MidpointRounding.AwayFromZero),
            (int)Math.Round(output.Y - offset.Y + (double)offset.Height / 2, MidpointRounding.AwayFromZero),
            (int)Math.Round((double)(output.Width - offset.Width), MidpointRounding.AwayFromZero),
            (int)Math.Round((double)(output.Height - offset.Height), MidpointRounding.AwayFromZero));
    }

    public static Rectangle CalculateOutput(Rectangle input, Rectangle offset)
    {
        return new Rectangle(
            (int)Math.Round(input.X + offset.X - input.Width / 2.0, MidpointRounding.AwayFromZero),
            (int)Math.Round(input.Y + offset.Y - input.Height / 2.0, MidpointRounding.AwayFromZero),
            (int)Math.Round((double)(input.Width + offset.Width), (MidpointRounding.AwayFromZero)),
            (int)Math.Round((double)(input.Height + offset.Height), MidpointRounding.AwayFromZero));
    }
}
