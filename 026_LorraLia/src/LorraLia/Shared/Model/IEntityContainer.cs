/*
 * A container with an id that exposes its children in an observable cache keyed by string.
 */
using DynamicData;

namespace LorraLia.Shared.Model;

public interface IEntityContainer : IHasId
{
    ContainerChildIdStrategy ChildIdStrategy { get; }
    IObservableCache<IAuraObject, string> ChildrenById { get; }
}
