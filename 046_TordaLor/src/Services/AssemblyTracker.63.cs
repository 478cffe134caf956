/*
 * Collects the current app domain's assemblies whose simple names start with PoeDB or TordaLor
 * into a reactive list exposed as Assemblies. Assemblies already loaded are added first, then each
 * one loaded later arrives through the AssemblyLoad event. Any other assembly is logged at debug
 * level and skipped.
 */
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies = new();
    

    public AssemblyTracker()
    {
        var appDomain = AppDomain.CurrentDomain;
        Log.AddSuffix($" [{appDomain.FriendlyName}");
        Log.Info($"App Domain: {new { appDomain, appDomain.Id, appDomain.BaseDirectory, appDomain.IsFullyTrusted, appDomain.MonitoringTotalAllocatedMemorySize, appDomain.MonitoringTotalProcessorTime }}");

        // Defer postpones the GetAssemblies snapshot until the subscription below, so the snapshot
        // reflects the moment of subscribing rather than of building the chain.
        var initialAssemblies = Observable.Defer(() => appDomain.GetAssemblies().ToObservable());
        var loaded = Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(x => appDomain.AssemblyLoad += x, x => appDomain.AssemblyLoad -= x)
            .Select(x => x.EventArgs.LoadedAssembly);
        
        // Concat emits the whole snapshot before it subscribes to load events, so already loaded
        // assemblies come first in the list.
        initialAssemblies
            .Concat(loaded)
            .Where(x =>
            {
                var name = x.GetName();
                var belongsToPoeAssistant = name.Name.StartsWith("PoeDB") ||
                name.Name.StartsWith("TordaLor");
                if (!belongsToPoeAssistant){
                    Log.Debug($"(!) Ignoring assembly, does not belong to PoeAssistant ecosystem: {x}");
                    return false;
                }
                return true;
            })
            .Subscribe(x =>
            {
                Log.Debug($"Got assembly from the app domain: {x}");
                assemblies.Add(x);
            }).AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
