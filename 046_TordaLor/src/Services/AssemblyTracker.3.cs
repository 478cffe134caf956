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
        Log.AddSuffix($"Domain: {appDomain.FriendlyName}");
        Log.Info($"Subscribing for assembly load event in current domain: {new {appDomain, appDomain.Id, appDomain.BaseDirectory, appDomain.IsFullyTrusted, appDomain.MonitoringTotalAllocatedMemorySize, appDomain.MonitoringTotalProcessorTime}}");
            
        // Defer takes the snapshot when the chain is subscribed below, not when this line runs, so
        // it lists the assemblies present at that moment.
        var loadedFirstTimeAssemblies = Observable.Defer(() => appDomain.GetAssemblies().ToObservable());
        var loadedInRuntimeAssemblies = Observable
            .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(h => appDomain.AssemblyLoad += h, h => appDomain.AssemblyLoad -= h)
            .Select(x => x.EventArgs.LoadedAssembly);
            
        // Concat subscribes to AssemblyLoad only after the snapshot has been fully replayed, so
        // startup assemblies are always added before runtime-loaded ones.
        loadedFirstTimeAssemblies
            .Concat(loadedInRuntimeAssemblies)
            .Where(assembly =>
            {
                var assemblyName = assembly.GetName();
                if (assemblyName.IsCodeGenerated())
                {
                    // The check avoids building the interpolated string when debug logging is off.
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Skipping code-generated assembly {assemblyName}: {assembly}");
                    }
                    return false;
                }
                return true;
            })
            .Subscribe(assembly =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Assembly discovered: {assembly}");
                }
                // This runs on whichever thread raised AssemblyLoad.
                assemblies.Add(assembly);
            })
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
