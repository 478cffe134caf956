/*
 * Keeps a live list of the assemblies in the current app domain, excluding those whose names start
 * with either of two prefixes. On construction it logs details about the domain, then replays
 * every assembly already loaded, then follows AssemblyLoad events for later ones. Each accepted
 * assembly is appended to a reactive list that callers read through Assemblies. The subscription
 * is registered with Anchors, so it ends when the tracker is disposed.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assembliesRw = new ReactiveList<Assembly>();

    public AssemblyTracker()
    {
        var appDomain = AppDomain.CurrentDomain;
        Log.AddSuffix($"Domain: {appDomain.FriendlyName}");
        Log.Info($"Domain info: {new AppDomainInfo<AppDomain, int, string, bool, long, TimeSpan>(appDomain, appDomain.Id, appDomain.BaseDirectory, appDomain.IsFullyTrusted, appDomain.MonitoringTotalAllocatedMemorySize, appDomain.MonitoringTotalProcessorTime)}");

        // Defer takes the snapshot at subscription time, and Concat attaches the AssemblyLoad
        // handler only after the snapshot has been fully replayed.
        Observable
            .Defer(() => appDomain.GetAssemblies().ToObservable())
            .Concat(Observable
                .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(x => appDomain.AssemblyLoad += x,
                    x => appDomain.AssemblyLoad -= x)
                .Select(x => x.EventArgs.LoadedAssembly))
            .Where(x =>
            {
                var assemblyName = x.GetName();
                if (assemblyName.Name.StartsWith("TordaLor") || assemblyName.Name.StartsWith("PoeCraft"))
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Ignoring assembly: {x}");
                    }

                    return false;
                }

                return true;
            })
            .Subscribe(x =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Assembly tracked: {x}");
                }

                // For assemblies loaded later, this runs on whichever thread raised AssemblyLoad.
                assembliesRw.Add(x);
            })
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assembliesRw;
}
