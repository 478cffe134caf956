/*
 * Re-raises a property-changed notification for a position-model property on an aura object
 * whenever any of that model's X, Y, Width, Height, Scale or MouseMoveScale values change. The six
 * change streams are merged and buffered in 5 ms windows on the dispatcher, so a burst of edits
 * yields one notification per window rather than one per value.
 */
using System.Linq.Expressions;
using LorraLia.Shared.Model;

namespace LorraLia.Shared.Scaffolding;

public static class AuraObjectExtensions
{
    public static void RaisePropertiesWhen<T>(this T auraObject, Expression<Func<T, IComplexPositionModel>> modelExpression) where T : AuraObjectBase
    {
        var optionXChangedSource = auraObject.WhenAnyProperty(modelExpression, x => x.X);
        var optionYChangedSource = auraObject.WhenAnyProperty(modelExpression, x => x.Y);
        var optionWidthChangedSource = auraObject.WhenAnyProperty(modelExpression, x => x.Width);
        var optionHeightChangedSource = auraObject.WhenAnyProperty(modelExpression, x => x.Height);
        var optionScaleChangedSource = auraObject.WhenAnyProperty(modelExpression, x => x.Scale);
        var optionMouseScaleChangedSource = auraObject.WhenAnyProperty(modelExpression, x => x.MouseMoveScale);
        // Empty buffers are dropped by the Where filter, so quiet windows raise nothing. The
        // raised name is that of the member selected by modelExpression, and the subscription is
        // added to Anchors so it ends with the object.
        Observable.Merge(
                optionXChangedSource, 
                optionYChangedSource, 
                optionWidthChangedSource, 
                optionHeightChangedSource, 
                optionScaleChangedSource,
                optionMouseScaleChangedSource)
            .WithPrevious((_, current) => current)
            .Select(i => Unit.Default)
            .Buffer(TimeSpan.FromMilliseconds(5), DispatcherScheduler.Instance)
            .Where(batch => batch.Any())
            .Subscribe(() => auraObject.RaisePropertyChanged(modelExpression.GetMemberInfo().Member.Name))
            .AddTo(auraObject.Anchors);
    }
}
