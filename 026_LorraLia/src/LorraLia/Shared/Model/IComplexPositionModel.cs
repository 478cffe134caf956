/*
 * A position model built from three reactive rectangles (bounds, source bounds and offset), two
 * anchors, a TwoWay flag and a set of linked auras. It has reset methods for the whole model and
 * for each part separately.
 */
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Model;

public interface IComplexPositionModel : IAuraObject<ComplexPositionProperties>, IHasAttachedWindow
{
    ReactiveRectangle Bounds { get; }
    ReactiveRectangle SourceBounds { get; }
    ReactiveRectangle BoundsOffset { get; }
    RegionAnchorType PositionAnchor { get; set; }
    RegionAnchorType ContentAnchor { get; set; }
    bool IsLinkedToSource { get; }
    bool TwoWay { get; set; }
    IAuraListStateEvaluator LinkedAuras { get; }

    void Reset();
    void ResetOffsetLocation();
    void ResetOffsetSize();
    void ResetOffset();
    void ResetAnchor();
    void ResetSource();
}
