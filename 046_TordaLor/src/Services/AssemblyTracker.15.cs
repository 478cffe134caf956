/*
 * Gathers the current app domain's assemblies into a reactive list, keeping only those whose
 * simple names start with one of three prefixes. Already-loaded assemblies are emitted first,
 * followed by each one the AssemblyLoad event reports later. The subscription is tied to Anchors,
 * so disposing the tracker detaches the event handler.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using log4net;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using PropertyBinder;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<System.Reflection.Assembly> assemblies = new ReactiveList<System.Reflection.Assembly>();
    public AssemblyTracker()
    {
        var currentDomain = AppDomain.CurrentDomain;
        Log.AddSuffix("@" + currentDomain.FriendlyName);
        Log.Info($"Initializing assembly tracker in app domain {new { AppDomain = currentDomain, currentDomain.Id, currentDomain.BaseDirectory, currentDomain.IsFullyTrusted, currentDomain.MonitoringTotalAllocatedMemorySize, currentDomain.MonitoringTotalProcessorTime }}");
        
        // Defer postpones GetAssemblies until Concat subscribes, so the snapshot reflects that
        // moment.
        var existingAssemblies = Observable
            .Defer(() => currentDomain.GetAssemblies().ToObservable());
        var newAssemblies = Observable
            .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
                h => currentDomain.AssemblyLoad += h, 
                h => currentDomain.AssemblyLoad -= h)
            .Select(x => x.EventArgs.LoadedAssembly);
        
        // Concat subscribes to the load event only after the snapshot sequence completes.
        Observable.Concat(existingAssemblies, newAssemblies)
            .Where(a =>
            {
                var name = a.GetName();
                // The prefix checks are case-sensitive: "TordaLor.Core" is kept, while
                // "tordalor.core" and "System.Linq" are filtered out.
                if (name.Name.StartsWith("TordaLor")
                    || name.Name.StartsWith("System.CommandLine")
                    || name.Name.StartsWith("Microsoft.Extensions"))
                {
                    return true;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Filtered out assembly {a}");
                }

                return false;
            })
            .Subscribe(a =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Registered out assembly {a}");
                }

                assemblies.Add(a);
            })
            .AddTo(Anchors);
    }

    /// <summary>
    /// Callers get the list read-only, and only the subscription above adds to it.
    /// </summary>
    public IReadOnlyReactiveList<System.Reflection.Assembly> Assemblies => assemblies;
}
