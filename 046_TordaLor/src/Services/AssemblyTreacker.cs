/*
 * Keeps a growing list of the assemblies in the current AppDomain. It starts with the assemblies
 * already loaded, then adds any loaded later through the AssemblyLoad event. Names starting with
 * the TordaLor, Prism or Unity prefixes are skipped. The subscription lasts as long as this
 * object.
 */
using System;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTreacker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies = new();

    public AssemblyTreacker()
    {
        var domain = AppDomain.CurrentDomain;
        // Defer postpones GetAssemblies until subscription, so the snapshot is taken when the
        // pipeline below subscribes.
        var initialAssemblies = Observable.Defer(() => domain.GetAssemblies().ToObservable());
        var assemblyLoaded = Observable
            .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(x => domain.AssemblyLoad += x, x => domain.AssemblyLoad -= x)
            .Select(x => x.EventArgs.LoadedAssembly);

        Log.AddSuffix($" AppDomain: {domain.FriendlyName}");
        Log.Info($"Tracking assemblies of AppDomain: {new { domain, domain.Id, domain.BaseDirectory, domain.IsFullyTrusted, domain.MonitoringTotalAllocatedMemorySize, domain.MonitoringTotalProcessorTime }}");

        // Concat subscribes to the load event only after the snapshot completes. The list
        // therefore holds the snapshot first, then later loads in arrival order.
        initialAssemblies
            .Concat(assemblyLoaded)
            .Where(
                x =>
                {
                    var assemblyName = x.GetName();
                    // Prefix match on the simple name: for example, "Prism.Wpf" is dropped and
                    // "System.Core" is kept.
                    if (!assemblyName.Name.StartsWith("TordaLor")
                        && !assemblyName.Name.StartsWith("Prism")
                        && !assemblyName.Name.StartsWith("Unity"))
                    {
                        return true;
                    }

                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Filtering out excessive assembly: {x}");
                    }

                    return false;
                })
            .Subscribe(
                x =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Loaded assembly: {x}");
                    }

                    assemblies.Add(x);
                })
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
