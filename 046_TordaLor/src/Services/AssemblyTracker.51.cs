/*
 * Keeps a growing list of the assemblies in the current app domain. On construction it logs the
 * domain's details, then replays every assembly already loaded, followed by each one loaded later
 * through the AssemblyLoad event. Names beginning with "AutoFixture" or "System" are dropped, and
 * the rest are appended to a reactive list exposed read-only. The subscription is added to
 * Anchors, which ties its lifetime to this object.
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
    private readonly ReactiveList<Assembly> assemblies = new();

    public AssemblyTracker()
    {
        var appDomain = AppDomain.CurrentDomain;
        Log.AddSuffix("AD: " + appDomain.FriendlyName);
        Log.Info($"[BOOTSTRAPPER] {nameof(AssemblyTracker)} started, app domain: {new { appDomain, appDomain.Id, appDomain.BaseDirectory, appDomain.IsFullyTrusted, appDomain.MonitoringTotalAllocatedMemorySize, appDomain.MonitoringTotalProcessorTime }}");

        // Defer postpones the GetAssemblies snapshot until subscription, so it reflects the domain
        // at the moment Concat starts it.
        var knownAssemblies = Observable.Defer(() => appDomain.GetAssemblies().ToObservable());
        var addedAssemblies = Observable
            .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(h => appDomain.AssemblyLoad += h, h => appDomain.AssemblyLoad -= h)
            .Select(x => x.EventArgs.LoadedAssembly);

        // Concat subscribes to the load event only after the snapshot has been fully emitted, so
        // pre-existing assemblies come first in the list.
        knownAssemblies.Concat(addedAssemblies)
            .Where(
                x =>
                {
                    var an = x.GetName();
                    // This is a prefix test, so "System.Runtime" and "AutoFixture.Xunit2" are both
                    // excluded.
                    if (an.Name.StartsWith("AutoFixture") || an.Name.StartsWith("System"))
                    {
                        if (Log.IsDebugEnabled) Log.Debug($"Excluding assembly from tracking: {x}");
                        return false;
                    }
                    return true;
                })
            .Subscribe(
                x =>
                {
                    if (Log.IsDebugEnabled) Log.Debug($"Loaded assembly: {x}");
                    assemblies.Add(x);
                }).AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
