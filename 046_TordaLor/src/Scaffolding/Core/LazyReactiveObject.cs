using System;

namespace TordaLor.Scaffolding;

/// <summary>
/// Reactive object with one shared, lazily created Instance of the derived type.
/// </summary>
public abstract class LazyReactiveObject<T> : DisposableReactiveObject where T : LazyReactiveObject<T>
{
    private static readonly Lazy<T> InstanceSupplier = new(() => (T) Activator.CreateInstance(typeof(T), nonPublic: true));

    public static T Instance => InstanceSupplier.Value;
}
