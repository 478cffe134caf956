/*
 * Keeps a reactive list of the current AppDomain's assemblies, excluding names that start with
 * Microsoft, System or Unity. The constructor logs the domain's details. It then concatenates a
 * deferred snapshot of the loaded assemblies with a stream of AssemblyLoad events, filters them,
 * and appends each remaining assembly to the list. The subscription is added to Anchors, so the
 * tracker's disposal ends it.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reflection;
using Microsoft.Extensions.Logging;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    readonly ReactiveList<Assembly> assemblies = new();
    
    public AssemblyTracker()
    {
        var appDomain = AppDomain.CurrentDomain;
        Log.AddSuffix("[AppDomain " + appDomain.FriendlyName);
        Log.Info($"Current appDomain: {new
        {
            appDomain,
            appDomain.Id,
            appDomain.BaseDirectory,
            appDomain.IsFullyTrusted,
            appDomain.MonitoringTotalAllocatedMemorySize,
            appDomain.MonitoringTotalProcessorTime,
        }}");
         
        // Defer calls GetAssemblies when the stream is subscribed, not when the observable is
        // built.
        var initialAssemblies = Observable
            .Defer(() => appDomain.GetAssemblies().ToObservable());

        var newAssemblies = Observable
            .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
                x => appDomain.AssemblyLoad += x,
                x => appDomain.AssemblyLoad -= x)
            .Select(x => x.EventArgs.LoadedAssembly);
        
        // Concat subscribes to the load event only after the snapshot completes, so assemblies
        // that were already loaded are added first.
        Observable.Concat(
                initialAssemblies,
                newAssemblies)
            .Where(assembly =>
            {
                var assemblyName = assembly.GetName();
                // The prefix match is case-sensitive and uses the simple name, so System.Core and
                // Microsoft.CSharp are dropped.
                if (!assemblyName.Name.StartsWith("Microsoft") &&
                    !assemblyName.Name.StartsWith("System") &&
                    !assemblyName.Name.StartsWith("Unity"))
                {
                    return true;
                }
                
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Filtering out the assembly: {assembly}");
                }
                
                return false;
            })
            .Subscribe(assembly =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"New assembly loaded: {assembly}");
                }
                
                assemblies.Add(assembly);
            })
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
