/*
 * Base evaluator bound to one eye item, by id and by instance.
 */
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Services;

public interface IEyeItemEvaluator : IDisposableReactiveObject
{
    public string ItemId { get; }
    public IEyeItem Item { get; }
}
