/*
 * Disposable reactive evaluator for one eye item. It holds a state descriptor, a cyclic-reference
 * flag, a nullable activity, and an observable list of child item evaluators.
 */
using DynamicData;
using LorraLia.Shared.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Services;

public interface IAuraListEvaluator : IDisposableReactiveObject
{
    public string ItemId { get; }
    public IEyeItem Item { get; }
    public AuraStateDescriptor Properties { get; }
    public bool HasCyclicReferences { get; }
    public bool? IsActive { get; }
    public IObservableList<IEyeItemEvaluator> Evaluators { get; }
}
