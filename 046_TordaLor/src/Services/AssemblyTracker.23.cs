/*
 * Builds one observable that first emits the assemblies already in the current AppDomain and then
 * those from AssemblyLoad events, filters them by name prefix and appends the rest to a reactive
 * list shown read-only. Adding the subscription to Anchors lets disposal unhook the event handler.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

/// <summary>
/// Keeps only assemblies whose names start with TordaLor, Common or System, covering those already
/// loaded and any loaded later. Entries are never removed.
/// </summary>
internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies = new();

    public AssemblyTracker()
    {
        var appDomain = AppDomain.CurrentDomain;
        // Tags later log lines from this tracker with the domain name.
        Log.AddSuffix($"AppDomain {appDomain.FriendlyName}");

        Log.Info($"AppDomain: {new
        {
            AppDomain = appDomain,
            appDomain.Id,
            appDomain.BaseDirectory,
            appDomain.IsFullyTrusted,
            appDomain.MonitoringTotalAllocatedMemorySize,
            appDomain.MonitoringTotalProcessorTime
        }}");

        // Defer calls GetAssemblies when the subscription starts, not when the pipeline is built.
        var existingAssemblies = Observable.Defer(() => appDomain.GetAssemblies().ToObservable());
        var loadedAssemblies = Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
                x => appDomain.AssemblyLoad += x,
                x => appDomain.AssemblyLoad -= x)
            .Select(x => x.EventArgs.LoadedAssembly);

        // Concat subscribes to load events only after the snapshot of existing assemblies has been
        // emitted.
        existingAssemblies
            .Concat(loadedAssemblies)
            .Where(
                x =>
                {
                    var name = x.GetName();
                    // These are plain prefix checks, so a name such as CommonTools also passes.
                    if (name.Name.StartsWith("TordaLor") ||
                        name.Name.StartsWith("Common") ||
                        name.Name.StartsWith("System"))
                    {
                        return true;
                    }

                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Ignoring file: {x}");
                    }

                    return false;
                })
            .Subscribe(x =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Tracked file: {x}");
                }

                // For live loads this runs on the thread that raised AssemblyLoad.
                assemblies.Add(x);
            })
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
