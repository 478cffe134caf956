namespace TordaLor.Scaffolding;

/// <summary>
/// Read-only set whose subscribers get its current items, and the items again after every change.
/// </summary>
public interface IReadOnlyReactiveSet<T> : IReadOnlyCollection<T>, IObservable<IReadOnlyCollection<T>>
{
}
