/*
 * Recomputes the anchor offset for content anchoring whenever Input or AnchorType changes. The
 * constructor merges both change streams and starts RecalculateAsync on a task for each change.
 * Switch drops the result of any earlier run still pending when a newer change arrives. The offset
 * is built edge by edge from the four Get*Offset helpers.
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
public sealed partial class ContentAnchorRegionAdapter : AnchorRegionAdapterBase
{
    public ContentAnchorRegionAdapter()
    {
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
        // The four results are read as left, top, right and bottom edges. Left 10 and right 30
        // give X 10 and Width 20.
        return Rectangle.FromLTRB(
            GetLeftOffset(anchorType, inputBounds),
            GetTopOffset(anchorType, inputBounds),
            GetRightOffset(anchorType, inputBounds),
            GetBottomOffset(anchorType, inputBounds));
    }

    protected override Rectangle RecalculateOffset(RegionAnchorType anchorType, Rectangle inputBounds)
    {
        TordaLor.Scaffolding.Log.Instance.Logger.Debug($"[ContentAnchorRegionAdapter_{GetHashCode():X}] Input: {inputBounds}, anchor: {anchorType}");

        var offset = CalculateOffset(anchorType, inputBounds);

        TordaLor.Scaffolding.Log.Instance.Logger.Debug($"[ContentAnchorRegionAdapter_{GetHashCode():X}] Calculated Anchor Offset, anchor: {anchorType}, offset: {offset}");
        return offset;
    }
}
