/*
 * Builds a reactive list of loaded assemblies. The constructor logs details of the current
 * application domain, replays the assemblies it already holds, then follows later loads through
 * its AssemblyLoad event. Both streams share one name filter, and each assembly that passes is
 * appended to the list read through Assemblies.
 */
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies = new();

    public AssemblyTracker()
    {
        var Domain = AppDomain.CurrentDomain;

        Log.Info($"Current assembly domain: {new { Domain, Domain.Id, Domain.BaseDirectory, Domain.IsFullyTrusted, Domain.MonitoringTotalAllocatedMemorySize, Domain.MonitoringTotalProcessorTime }}");
        Log.AddSuffix($"Tracking assemblies for {Domain.FriendlyName}");

        // Defer postpones the GetAssemblies call until subscription, so the snapshot is taken when
        // the pipeline below starts rather than when this observable is built.
        var currentAssemblies = Observable.Defer(() => Domain
                .GetAssemblies()
                .ToObservable());

        var loadedAssemblies = Observable
            .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
                x => Domain.AssemblyLoad += x,
                x => Domain.AssemblyLoad -= x)
            .Select(x => x.EventArgs.LoadedAssembly);

        // Concat subscribes to the load event only after the snapshot sequence completes, so
        // assemblies already loaded enter the list before any loaded later.
        currentAssemblies
            .Concat(loadedAssemblies)
            .Where(x =>
            {
                var assemblyName = x.GetName();
                // Only own assemblies are kept, selected by name prefix, so anything whose name does
                // not start with these never reaches the list.
                if (!(assemblyName.Name.StartsWith("TordaLor") || 
                    assemblyName.Name.StartsWith("PoeWatcher")))
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Skipped assembly {x}");
                    }

                    return false;
                }

                return true;
            })
            .Subscribe(x =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Loaded assembly {x}");
                }

                assemblies.Add(x);
            })
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
