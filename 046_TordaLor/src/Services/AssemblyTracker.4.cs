/*
 * Keeps a growing list of the assemblies in the current application domain. The constructor builds
 * one stream that first replays the assemblies already loaded and then follows the domain's
 * AssemblyLoad event. Each assembly passes ShouldTrack, which drops code-generated ones, and is
 * then appended to the list exposed as Assemblies. The subscription is added to Anchors, and
 * disposing it removes the AssemblyLoad handler.
 */
using System;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies = new ReactiveList<Assembly>();

    public AssemblyTracker()
    {
        var domain = AppDomain.CurrentDomain;
        Log.AddSuffix(StringLookup.Lookup(9234) + domain.FriendlyName);
        Log.Info($"{StringLookup.Lookup(9364)}{new { domain, domain.Id, domain.BaseDirectory, domain.IsFullyTrusted, domain.MonitoringTotalAllocatedMemorySize, domain.MonitoringTotalProcessorTime }}");

        // Defer postpones the GetAssemblies call until subscription, so the snapshot is taken when
        // the stream below starts.
        var alreadyLoaded = Observable.Defer(() => domain.GetAssemblies().ToObservable());
        var newlyLoaded = Observable
            .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(h => domain.AssemblyLoad += h, h => domain.AssemblyLoad -= h)
            .Select(x => x.EventArgs.LoadedAssembly);

        // Concat subscribes to the load event only after the snapshot completes, so existing
        // assemblies are added before newly loaded ones.
        alreadyLoaded
            .Concat(newlyLoaded)
            .Where(ShouldTrack)
            .Subscribe(HandleAssemblyLoaded)
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;

    private bool ShouldTrack(Assembly assembly)
    {
        var assemblyName = assembly.GetName();
        // Assemblies whose names IsCodeGenerated reports are skipped; the debug message is built
        // only when debug logging is on.
        if (assemblyName.IsCodeGenerated())
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{StringLookup.Lookup(9650)}{assemblyName}{StringLookup.Lookup(9682)}{assembly}");
            }
            return false;
        }

        return true;
    }

    private void HandleAssemblyLoaded(Assembly assembly)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{StringLookup.Lookup(9500)}{assembly}");
        }

        // This runs on the thread that raised AssemblyLoad, or on the constructor's thread for
        // assemblies that were already loaded.
        assemblies.Add(assembly);
    }
}
