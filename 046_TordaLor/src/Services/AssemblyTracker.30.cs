/*
 * Collects the assemblies of the current AppDomain whose simple names begin with "Poe", "Unity" or
 * "System" into a reactive list exposed as Assemblies. The constructor builds one stream:
 * assemblies already loaded, then those raised by the AssemblyLoad event, filtered by name and
 * appended to the list. The subscription is added to Anchors, so its lifetime follows that
 * collection.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assembliesList = new();

    public AssemblyTracker()
    {
        var appDomain = AppDomain.CurrentDomain;
        Log.AddSuffix($"Target: {appDomain.FriendlyName}");
        Log.Info($"[AppDomain] {new { appDomain, appDomain.Id, appDomain.BaseDirectory, appDomain.IsFullyTrusted, appDomain.MonitoringTotalAllocatedMemorySize, appDomain.MonitoringTotalProcessorTime }}");

        // Defer postpones GetAssemblies until subscription, so the snapshot is taken when the
        // stream starts rather than when this variable is built.
        var existingAssemblies = Observable
            .Defer(() => appDomain.GetAssemblies().ToObservable());

        var assemblyLoadEvents = Observable
            .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
                h => appDomain.AssemblyLoad += h,
                h => appDomain.AssemblyLoad -= h)
            .Select(x => x.EventArgs.LoadedAssembly);

        // Concat emits every existing assembly first and subscribes to load events only after that
        // snapshot completes.
        existingAssemblies
            .Concat(assemblyLoadEvents)
            .Where(x =>
            {
                var name = x.GetName();
                if (name.Name.StartsWith("Poe") ||
                    name.Name.StartsWith("Unity") ||
                    name.Name.StartsWith("System"))
                {
                    return true;
                }

                // Checking IsDebugEnabled first avoids building the interpolated message when
                // debug output is off.
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Filtering assembly (don't own) : {x}");
                }

                return false;
            })
            .Subscribe(assembly =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Loaded assembly {assembly}");
                }

                assembliesList.Add(assembly);
            })
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assembliesList;
}
