/*
 * Chains the three region calculators. CalculateOutput applies the position anchor, then the
 * content anchor, then the offset. CalculateInput runs the same steps from the opposite end: the
 * offset first, then the content anchor, then the position anchor.
 */
using System.Drawing;
using LorraLia.Shared.Model;

namespace LorraLia.Controls.Services.Regions;

public static class ComplexRegionCalculator
{
    public static Rectangle CalculateInput(
        Rectangle output,
        Rectangle offset,
        RegionAnchorType contentAnchor,
        RegionAnchorType positionAnchor
    )
    {
        // Only the offset step has separate input and output methods; both anchor steps call the
        // same CalculateOffset in either direction.
        var inputBeforeContent = OffsetRegionCalculator.CalculateInput(output, offset);

        var inputBeforeAnchor = ContentAnchorOffsetCalculator.CalculateOffset(
            contentAnchor,
            inputBeforeContent
        );

        var inputBeforePosition = PositionAnchorOffsetCalculator.CalculateOffset(
            positionAnchor,
            inputBeforeAnchor
        );

        return inputBeforePosition;
    }

    public static Rectangle CalculateOutput(
        Rectangle input,
        Rectangle offset,
        RegionAnchorType contentAnchor,
        RegionAnchorType positionAnchor
    )
    {
        var outputBeforePosition = PositionAnchorOffsetCalculator.CalculateOffset(
            positionAnchor,
            input
        );

        var outputBeforeAnchor = ContentAnchorOffsetCalculator.CalculateOffset(
            contentAnchor,
            outputBeforePosition
        );

        var outputBeforeContent = OffsetRegionCalculator.CalculateOutput(outputBeforeAnchor, offset);

        return outputBeforeContent;
    }
}
