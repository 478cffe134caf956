using System.Linq;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using LorraLia.Controls.Services.Regions;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using ReactiveUI;
using TordaLor.Native;
using TordaLor.Scaffolding;
using Rectangle = System.Drawing.Rectangle;

namespace LorraLia.Controls.Models;

/// <summary>
/// Position of an overlay. Unlinked, Bounds is the saved rectangle. Linked to auras (LinkedAuras), the source is the
/// window bounds of the first linked aura that has them, and Bounds follows it through the anchors and the offset
/// (ComplexRegionCalculator.CalculateOutput); with TwoWay, a Bounds set from outside moves the source back
/// (CalculateInput).
/// </summary>
public sealed class ComplexPositionModel : AuraObjectBase<ComplexPositionProperties>, IComplexPositionModel
{
    private bool isRecalculating;

    public ComplexPositionModel(IAuraListStateEvaluator linkedAuras)
    {
        LinkedAuras = linkedAuras.AddTo(Anchors);
        this.WhenAnyValue(x => x.Context)
            .Subscribe(x => LinkedAuras.Context = x)
            .AddTo(Anchors);

        LinkedAuras.AuraEvaluators.Connect()
            .AutoRefresh(x => x.Aura)
            .Transform(x => x.Aura)
            .Filter(x => x != null)
            .AutoRefresh(x => x.BoundsWindow)
            .AutoRefresh(x => x.ActiveWindow)
            .ToCollection()
            .Select(x => x.FirstOrDefault(y => y.BoundsWindow != null))
            .Subscribe(source =>
            {
                ActiveWindow = source?.ActiveWindow;
                if (source?.BoundsWindow is { } sourceBounds)
                {
                    SetRectangle(SourceBounds, sourceBounds);
                }
            })
            .AddTo(Anchors);

        LinkedAuras.ListEvaluators.CountChanged
            .Subscribe(x => IsLinkedToSource = x > 0)
            .AddTo(Anchors);

        SourceBounds.WhenAnyProperty().Select(_ => nameof(SourceBounds))
            .Merge(BoundsOffset.WhenAnyProperty().Select(_ => nameof(BoundsOffset)))
            .Merge(this.WhenAnyProperty(x => x.ContentAnchor, x => x.PositionAnchor, x => x.IsLinkedToSource).Select(_ => nameof(ContentAnchor)))
            .Subscribe(_ => Recalculate())
            .AddTo(Anchors);

        Bounds.WhenAnyProperty()
            .Where(_ => !isRecalculating && TwoWay && IsLinkedToSource)
            .Subscribe(_ => WriteBackToSource())
            .AddTo(Anchors);

        RaisePropertiesWhen(Bounds.WhenAnyProperty(), BoundsOffset.WhenAnyProperty());
        RaisePropertiesWhen(LinkedAuras);
    }

    public ReactiveRectangle Bounds { get; } = new();

    public ReactiveRectangle SourceBounds { get; } = new();

    public ReactiveRectangle BoundsOffset { get; } = new();

    [AuraProperty]
    public RegionAnchorType PositionAnchor { get; set; }

    [AuraProperty]
    public RegionAnchorType ContentAnchor { get; set; }

    public bool IsLinkedToSource { get; private set; }

    public bool TwoWay { get; set; }

    public IAuraListStateEvaluator LinkedAuras { get; }

    public IWindowHandle ActiveWindow { get; private set; }

    public void Reset()
    {
        ResetOffset();
        ResetAnchor();
        ResetSource();
    }

    public void ResetOffsetLocation()
    {
        BoundsOffset.X = 0;
        BoundsOffset.Y = 0;
    }

    public void ResetOffsetSize()
    {
        BoundsOffset.Width = 0;
        BoundsOffset.Height = 0;
    }

    public void ResetOffset()
    {
        ResetOffsetLocation();
        ResetOffsetSize();
    }

    public void ResetAnchor()
    {
        ContentAnchor = default;
        PositionAnchor = default;
    }

    public void ResetSource()
    {
        LinkedAuras.Clear();
        SetRectangle(SourceBounds, Rectangle.Empty);
    }

    protected override void VisitLoad(ComplexPositionProperties source)
    {
        ContentAnchor = source.ContentAnchorType;
        PositionAnchor = source.PositionAnchorType;
        SetRectangle(BoundsOffset, ToRectangle(source.Offset));
        LinkedAuras.Clear();
        foreach (var auraId in source.LinkedAuraIds)
        {
            LinkedAuras.AddAuraById(auraId);
        }

        if (!IsLinkedToSource)
        {
            SetRectangle(Bounds, ToRectangle(source.Bounds));
        }
    }

    protected override void VisitSave(ComplexPositionProperties target)
    {
        target.ContentAnchorType = ContentAnchor;
        target.PositionAnchorType = PositionAnchor;
        target.Offset = ToSharpRectangle(ToRectangle(BoundsOffset));
        target.Bounds = ToSharpRectangle(ToRectangle(Bounds));
        var auraIds = LinkedAuras.ListEvaluators.Items.Select(x => x.ItemId).ToArray();
        target.AnchorAuraIds = auraIds.Any() ? auraIds : null;
    }

    private void Recalculate()
    {
        if (!IsLinkedToSource || isRecalculating)
        {
            return;
        }

        var output = ComplexRegionCalculator.CalculateOutput(ToRectangle(SourceBounds), ToRectangle(BoundsOffset), ContentAnchor, PositionAnchor);
        isRecalculating = true;
        try
        {
            SetRectangle(Bounds, output);
        }
        finally
        {
            isRecalculating = false;
        }
    }

    private void WriteBackToSource()
    {
        var input = ComplexRegionCalculator.CalculateInput(ToRectangle(Bounds), ToRectangle(BoundsOffset), ContentAnchor, PositionAnchor);
        isRecalculating = true;
        try
        {
            SetRectangle(SourceBounds, input);
        }
        finally
        {
            isRecalculating = false;
        }
    }

    private static Rectangle ToRectangle(ReactiveRectangle rectangle) => new(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);

    private static Rectangle ToRectangle(SixLabors.ImageSharp.Rectangle rectangle) => new(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);

    private static SixLabors.ImageSharp.Rectangle ToSharpRectangle(Rectangle rectangle) => new(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);

    private static void SetRectangle(ReactiveRectangle target, Rectangle value)
    {
        target.X = value.X;
        target.Y = value.Y;
        target.Width = value.Width;
        target.Height = value.Height;
    }
}
