/*
 * Collects the current application domain's assemblies into a reactive list. It takes the ones
 * already loaded first and then those reported by later load events. Only assemblies whose names
 * start with one of three prefixes are kept. Other assemblies are only logged at debug level. The
 * subscription lives until the tracker is disposed.
 */
using System;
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
        Log.Info($"Monitoring domain: {new { appDomain, appDomain.Id, appDomain.BaseDirectory, appDomain.IsFullyTrusted, appDomain.MonitoringTotalAllocatedMemorySize, appDomain.MonitoringTotalProcessorTime }}");
        Log.AddSuffix($"AppDomain: {appDomain.FriendlyName}");
        // Defer runs GetAssemblies when the subscription starts, not when this sequence is built.
        var initialAssemblies = Observable.Defer(() => appDomain.GetAssemblies().ToObservable());
        var loadedAssemblies = Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
            x => appDomain.AssemblyLoad += x,
            x => appDomain.AssemblyLoad -= x)
            .Select(x => x.EventArgs.LoadedAssembly);
        // Concat subscribes to load events only after the snapshot completes, so the snapshot
        // comes first, then later loads.
        Observable.Concat(initialAssemblies, loadedAssemblies)
            .Where(
                x =>
                {
                    var assemblyName = x.GetName();
                    if (assemblyName.Name.StartsWith("WindowBinder") ||
                        assemblyName.Name.StartsWith("EntityFramework") ||
                        assemblyName.Name.StartsWith("System"))
                    {
                        // Example: "System.Linq" passes, while "PluginA" is logged and dropped.
                        return true;
                    }

                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Loaded assembly - {x}");
                    }

                    return false;
                })
            .Subscribe(x =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Loaded {x}");
                }

                assemblies.Add(x);
            })
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
