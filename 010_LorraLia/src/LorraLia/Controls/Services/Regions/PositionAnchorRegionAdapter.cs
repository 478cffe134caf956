/*
 * Recomputes the anchor offset for position anchoring whenever Input or AnchorType changes, using
 * the same restartable task pipeline as the content adapter. Unlike content anchoring, it pulls
 * all four edges back by a size that depends on the anchor type and the input's size. As a result
 * the rectangle moves and keeps the size the unshifted edges give.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using LorraLia.Shared.Model;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.Controls.Services.Regions;

[DebuggerDisplay("Input={" + nameof(Input) + "}, Anchor={" + nameof(AnchorType) + "}, Output={Output}")]
public sealed partial class PositionAnchorRegionAdapter : AnchorRegionAdapterBase
{
    public PositionAnchorRegionAdapter()
    {
        // Each change to either property starts a fresh RecalculateAsync run. Switch ignores the
        // result of any older run still pending.
        Observable.Merge(
                this.WhenAnyValue(x => x.Input).ToUnit(),
                this.WhenAnyValue(x => x.AnchorType).ToUnit())
            .Select(_ => Observable.Defer(() => SafeTask.Run(RecalculateAsync).ToObservable()))
            .Switch()
            .Subscribe()
            .AddTo(Anchors);
    }

    public static Rectangle CalculateOffset(RegionAnchorType anchorType, Rectangle inputBounds)
    {
        // Calls the Size overload, which is a different method, so there is no recursion.
        var offsetSize = CalculateOffset(anchorType, inputBounds.Size);
        // Left and right both lose offsetSize.Width, and top and bottom lose offsetSize.Height.
        // Edges 0,0,100,40 with size (50,20) give FromLTRB(-50,-20,50,20), which is still 100 by
        // 40.
        return Rectangle.FromLTRB(
            GetLeftOffset(anchorType, inputBounds) - offsetSize.Width,
            GetTopOffset(anchorType, inputBounds) - offsetSize.Height,
            GetRightOffset(anchorType, inputBounds) - offsetSize.Width,
            GetBottomOffset(anchorType, inputBounds) - offsetSize.Height);
    }

    protected override Rectangle RecalculateOffset(RegionAnchorType anchorType, Rectangle inputBounds)
    {
        TordaLor.Scaffolding.Log.Instance.Logger.Debug($"[PredefinedContentAnchorRegionAdapter_{GetHashCode():X}] Input: {inputBounds}, anchor: {anchorType}");

        var offset = CalculateOffset(anchorType, inputBounds);

        TordaLor.Scaffolding.Log.Instance.Logger.Debug($"[PredefinedContentAnchorRegionAdapter_{GetHashCode():X}] Calculated Anchor Offset, anchor: {anchorType}, offset: {offset}");

        return offset;
    }
}
