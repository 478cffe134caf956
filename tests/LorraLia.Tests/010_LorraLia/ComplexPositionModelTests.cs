using LorraLia.Shared.Model;
using LorraLia.Tests.UI;
using TordaLor.Scaffolding;
using Unity;
using Xunit;

namespace LorraLia.Tests.Controls;

public sealed class ComplexPositionModelTests
{
    /// <summary>
    /// Linked to an aura, the position follows the source (100, 50, 40, 20) through the position anchor, the content
    /// anchor and the offset, whose size is the overlay's size.
    /// </summary>
    [Theory]
    [InlineData(RegionAnchorType.TopLeft, 130, 65, 200, 100)]
    [InlineData(RegionAnchorType.BottomRight, 150, 75, 200, 100)]
    [InlineData(RegionAnchorType.Center, 125, 63, 210, 105)]
    public void ALinkedPositionFollowsItsSourceThroughAnchorsAndOffset(RegionAnchorType contentAnchor, int x, int y, int width, int height)
    {
        using var container = StartContainer.Create();
        using var position = container.Resolve<IComplexPositionModel>();
        position.Properties = new ComplexPositionProperties
        {
            AnchorAuraIds = new[] { "aura-1" },
            ContentAnchorType = contentAnchor,
            PositionAnchorType = RegionAnchorType.TopLeft,
            Offset = new SixLabors.ImageSharp.Rectangle(10, 5, 200, 100),
        };

        Set(position.SourceBounds, 100, 50, 40, 20);

        Assert.True(position.IsLinkedToSource);
        Assert.Equal((x, y, width, height), (position.Bounds.X, position.Bounds.Y, position.Bounds.Width, position.Bounds.Height));
        Assert.Equal(new[] { "aura-1" }, position.Properties.AnchorAuraIds);
    }

    [Fact]
    public void AnUnlinkedPositionKeepsItsSavedBoundsAndATwoWayOneMovesItsSource()
    {
        using var container = StartContainer.Create();
        using var unlinked = container.Resolve<IComplexPositionModel>();
        unlinked.Properties = new ComplexPositionProperties { Bounds = new SixLabors.ImageSharp.Rectangle(1, 2, 300, 400) };
        Set(unlinked.SourceBounds, 100, 50, 40, 20);

        Assert.False(unlinked.IsLinkedToSource);
        Assert.Equal(new SixLabors.ImageSharp.Rectangle(1, 2, 300, 400), unlinked.Properties.Bounds);

        using var twoWay = container.Resolve<IComplexPositionModel>();
        twoWay.Properties = new ComplexPositionProperties { AnchorAuraIds = new[] { "aura-1" }, Offset = new SixLabors.ImageSharp.Rectangle(10, 5, 0, 0) };
        twoWay.TwoWay = true;
        Set(twoWay.Bounds, 130, 65, 0, 0);

        Assert.Equal((120, 60), (twoWay.SourceBounds.X, twoWay.SourceBounds.Y));

        Set(twoWay.SourceBounds, 100, 50, 40, 20);
        twoWay.ContentAnchor = RegionAnchorType.BottomRight;

        Assert.Equal((150, 75), (twoWay.Bounds.X, twoWay.Bounds.Y));

        twoWay.Reset();

        Assert.False(twoWay.IsLinkedToSource);
        Assert.Null(twoWay.Properties.AnchorAuraIds);
    }

    private static void Set(ReactiveRectangle rectangle, int x, int y, int width, int height)
    {
        rectangle.X = x;
        rectangle.Y = y;
        rectangle.Width = width;
        rectangle.Height = height;
    }
}
