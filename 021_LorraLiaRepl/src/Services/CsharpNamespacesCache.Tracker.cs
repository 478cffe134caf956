using System.Collections.Specialized;
using System.Reflection;
using TordaLor.Services;

namespace LorraLia.Repl.Services;

internal sealed partial class CsharpNamespacesCache
{
    /// <summary>
    /// Queues every assembly the tracker knows now and each one it learns about later.
    /// </summary>
    public CsharpNamespacesCache(IAssemblyTracker assemblyTracker)
    {
        foreach (var assembly in assemblyTracker.Assemblies.ToArray())
        {
            EnqueueAssembly(assembly);
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            foreach (var assembly in args.NewItems?.OfType<Assembly>() ?? Enumerable.Empty<Assembly>())
            {
                EnqueueAssembly(assembly);
            }
        }

        assemblyTracker.Assemblies.CollectionChanged += OnCollectionChanged;
        Anchors.Add(System.Reactive.Disposables.Disposable.Create(() => assemblyTracker.Assemblies.CollectionChanged -= OnCollectionChanged));
    }
}
