using System.Drawing;
using LorraLia.Controls.Services.Regions;
using LorraLia.Shared.Model;
using Xunit;

namespace LorraLia.Tests.Controls;

public sealed class PositionAnchorOffsetCalculatorTests
{
    /// <summary>
    /// The region always moves to the input center; an anchor keeps half the width (height) only
    /// when the input lies on the opposite side of zero.
    /// </summary>
    [Theory]
    [InlineData(RegionAnchorType.TopRight, -40, 10, 40, 20, -20, 20, 20, 10)]
    [InlineData(RegionAnchorType.TopRight, 40, -10, 40, 20, 60, 0, 0, 0)]
    [InlineData(RegionAnchorType.BottomLeft, 40, -10, 40, 20, 60, 0, 20, 10)]
    [InlineData(RegionAnchorType.Center, 40, 10, 40, 20, 60, 20, 0, 0)]
    public void MovesToCenterAndKeepsHalfSizeTowardsAnchor(RegionAnchorType anchor, int x, int y, int width, int height, int ex, int ey, int ew, int eh)
    {
        var result = PositionAnchorOffsetCalculator.CalculateOffset(anchor, new Rectangle(x, y, width, height));

        Assert.Equal(new Rectangle(ex, ey, ew, eh), result);
    }
}
