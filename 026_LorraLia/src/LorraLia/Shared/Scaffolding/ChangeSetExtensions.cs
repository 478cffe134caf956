/*
 * Sets each item's Context as it is added to the change set, calling the provider anew for every
 * added item.
 */
using DynamicData;
using LorraLia.Shared.Model;

namespace LorraLia.Shared.Scaffolding;

public static class ChangeSetExtensions
{
    public static IObservable<IChangeSet<T>> AssignContextToItems<T>(this IObservable<IChangeSet<T>> changes, Func<IAuraContext?> contextProvider) where T : class, ICanSetContext
    {
        return changes
            .OnItemAdded(item => item.Context = contextProvider());
    }
}
