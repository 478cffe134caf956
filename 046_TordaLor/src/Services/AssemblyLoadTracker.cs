/*
 * Gathers the loaded assemblies whose names match a few prefixes into a reactive list. At
 * construction it first pushes the assemblies already in the current app domain, then each
 * assembly loaded later through the AssemblyLoad event; both pass the same name filter before
 * being appended. The subscription is tied to Anchors, so disposing the tracker stops further
 * additions.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyLoadTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> safeFluentnessLoadableAssemblies = new();

    public AssemblyLoadTracker()
    {
        var appDomain = AppDomain.CurrentDomain;

        // Every later line from this logger carries the app domain name.
        Log.AddSuffix($"Appdomain: {appDomain.FriendlyName}");
        Log.Info(
            $"Appdomain={new { appDomain, appDomain.Id, appDomain.BaseDirectory, appDomain.IsFullyTrusted, appDomain.MonitoringTotalAllocatedMemorySize, appDomain.MonitoringTotalProcessorTime }}");
        // Defer reads the snapshot only on subscription, and Concat attaches to the load event
        // after that snapshot completes, so preloaded assemblies always come first.
        Observable
            .Defer(() => appDomain.GetAssemblies().ToObservable())
            .Concat(
                Observable
                    .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
                        x => appDomain.AssemblyLoad += x,
                        x => appDomain.AssemblyLoad -= x)
                    .Select(x => x.EventArgs.LoadedAssembly)
            )
            .Where(
                x =>
                {
                    var assemblyName = x.GetName();
                    // Only names starting with TordaLor, PoeWatcher or System.Private are kept;
                    // matching is case-sensitive prefix, so "TordaLorX" also passes.
                    if (assemblyName.Name.StartsWith("TordaLor")
                        || assemblyName.Name.StartsWith("PoeWatcher")
                        || assemblyName.Name.StartsWith("System.Private"))
                    {
                        return true;
                    }

                    // The check avoids building the message string when debug logging is off.
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Skipped assembly: {x}");
                    }
                    return false;
                }
            )
            .Subscribe(x =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Assembly was resolved: {x}");
                }
                safeFluentnessLoadableAssemblies.Add(x);
            })
            .AddTo(Anchors);
    }

    /// <summary>
    /// Consumers get a read-only view that still reflects every later addition.
    /// </summary>
    public IReadOnlyReactiveList<Assembly> Assemblies => safeFluentnessLoadableAssemblies;
}
