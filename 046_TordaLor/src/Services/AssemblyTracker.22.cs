/*
 * Keeps a growing list of the current app domain's non-framework assemblies. The constructor first
 * emits the assemblies already loaded, then keeps going with each later AssemblyLoad event. Both
 * go through one name filter before being added to the list. The subscription is added to Anchors,
 * so disposing the tracker stops further additions.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using System.Runtime.Versioning;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies = new();

    public AssemblyTracker()
    {
        var domain = AppDomain.CurrentDomain;
        Log.AddSuffix("Domain " + domain.FriendlyName);
        Log.Info($"Initializing assembly tracker for app domain: {(new { domain, domain.Id, domain.BaseDirectory, domain.IsFullyTrusted, domain.MonitoringTotalAllocatedMemorySize, domain.MonitoringTotalProcessorTime })}");
        
        // Defer delays the GetAssemblies snapshot until the pipeline is subscribed below.
        var loadedAssemblies = Observable
            .Defer(() => domain.GetAssemblies().ToObservable());
        var newAssemblies = Observable
            .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(x => domain.AssemblyLoad += x,
                                                                               x => domain.AssemblyLoad -= x)
            .Select(x => x.EventArgs.LoadedAssembly);

        // Concat subscribes to load events only after the snapshot sequence completes, so existing
        // assemblies are added first.
        loadedAssemblies
            .Concat(newAssemblies)
            .Where(x =>
            {
                var name = x.GetName();
                // These StartsWith calls are case-sensitive and culture-sensitive, so "system.Foo"
                // is still tracked.
                if (name.Name.StartsWith("JetBrains") ||
                    name.Name.StartsWith("Microsoft") ||
                    name.Name.StartsWith("System"))
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Ignoring framework assembly, it will not be tracked: {x}");
                    }
                    return false;
                }

                return true;
            })
            .Subscribe(x =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Assembly added: {x}");
                }
                assemblies.Add(x);
            })
            .AddTo(Anchors);
    }
    
    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
