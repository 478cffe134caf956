/*
 * Maintains a growing list of matching assemblies from the current AppDomain. The constructor
 * builds one stream that first replays the assemblies already loaded, then follows AssemblyLoad
 * events, filters them by name and appends each match to the list. The subscription is added to
 * Anchors, so it ends when the object is disposed.
 */
using System;
using System.Reflection;
using System.Reactive.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

/// <summary>
/// Collects assemblies whose simple names start with TordaLor or PoeWidgets, both those already
/// loaded and any loaded later.
/// </summary>
internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies = new();

    public AssemblyTracker()
    {
        var appDomain = AppDomain.CurrentDomain;
        Log.AddSuffix($@"Domain: {appDomain.FriendlyName}");
        Log.Info($@"Subscribing on AppDomain: {new { appDomain, appDomain.Id, appDomain.BaseDirectory, appDomain.IsFullyTrusted, appDomain.MonitoringTotalAllocatedMemorySize, appDomain.MonitoringTotalProcessorTime }}");
        // Defer postpones GetAssemblies until subscription, so the snapshot is taken when the
        // stream starts rather than when it is declared.
        var loadedAssemblies = Observable.Defer(() => appDomain.GetAssemblies().ToObservable());
        var newAssemblies = Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(h => appDomain.AssemblyLoad += h, h => appDomain.AssemblyLoad -= h).Select(x => x.EventArgs.LoadedAssembly);

        // Concat subscribes to load events only after the snapshot has been fully replayed.
        loadedAssemblies
            .Concat(newAssemblies)
            .Where(
                assembly =>
                {
                    var assemblyName = assembly.GetName();
                    if (assemblyName.Name.StartsWith("TordaLor") || assemblyName.Name.StartsWith("PoeWidgets"))
                    {
                        return true;
                    }

                    // The level check avoids formatting the message when debug logging is off.
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Skipping assembly {assembly}");
                    }

                    return false;
                })
            .Subscribe(
                assembly =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"New assembly: {assembly}");
                    }

                    assemblies.Add(assembly);
                })
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
