/*
 * Loads assemblies into a collectible context; Dispose releases every object added to Anchors,
 * then unloads the context.
 */
using System;
using System.Reactive.Disposables;
using System.Runtime.Loader;

namespace LorraLia.Repl.Scaffolding;

public sealed class CollectibleAssemblyLoadContext : AssemblyLoadContext, IDisposable
{
    private readonly CompositeDisposable anchors = new();

    public CollectibleAssemblyLoadContext() : base(isCollectible: true)
    {
    }

    public CompositeDisposable Anchors => anchors;

    public bool IsUnloaded { get; private set; }

    public override string ToString()
    {
        return $"AssemblyBoundary(isUnloaded={IsUnloaded})";
    }

    public void Dispose()
    {
        anchors.Dispose();

        // Repeated Dispose calls skip Unload after the first, since IsUnloaded is set;
        // CompositeDisposable tolerates repeat disposal.
        if (!IsUnloaded)
        {
            Unload();
        }

        IsUnloaded = true;
    }
}
