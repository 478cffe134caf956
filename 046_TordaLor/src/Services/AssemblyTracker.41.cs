/*
 * Maintains a reactive list of the assemblies in the current application domain. It first replays
 * those already loaded, then keeps appending each assembly that the domain's AssemblyLoad event
 * reports. Any assembly whose simple name begins with either of two prefixes read from
 * ResourceStrings is skipped. The subscription is registered in Anchors, so its lifetime follows
 * this object's.
 */
using System;
using System.Reactive.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : TordaLor.Scaffolding.DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly TordaLor.Scaffolding.ReactiveList<System.Reflection.Assembly> assemblies;

    public TordaLor.Scaffolding.IReadOnlyReactiveList<System.Reflection.Assembly> Assemblies => assemblies;

    public AssemblyTracker()
    {
        assemblies = new TordaLor.Scaffolding.ReactiveList<System.Reflection.Assembly>();
        var domain = System.AppDomain.CurrentDomain;
        Log.AddSuffix(ResourceStrings.GetString(22990) + domain.FriendlyName);
        Log.Info($"{ResourceStrings.GetString(23067)}{new AppDomainInfo<System.AppDomain, int, string, bool, long, System.TimeSpan>(domain, domain.Id, domain.BaseDirectory, domain.IsFullyTrusted, domain.MonitoringTotalAllocatedMemorySize, domain.MonitoringTotalProcessorTime)}");
        // Defer takes the GetAssemblies snapshot only when the chain is subscribed, and Concat
        // attaches the AssemblyLoad handler only after that snapshot has been fully emitted.
        var iObservable = System.Reactive.Linq.Observable.Concat(System.Reactive.Linq.Observable.Defer(() 
            => System.Reactive.Linq.Observable.ToObservable(domain.GetAssemblies())), 
            System.Reactive.Linq.Observable.FromEventPattern<System.AssemblyLoadEventHandler, System.AssemblyLoadEventArgs>(
                delegate (System.AssemblyLoadEventHandler handler) { domain.AssemblyLoad += handler; }, 
                delegate (System.AssemblyLoadEventHandler handler) { domain.AssemblyLoad -= handler; }).Select((System.Reactive.EventPattern<System.AssemblyLoadEventArgs> eventPattern) => eventPattern.EventArgs.LoadedAssembly));
        iObservable.Where(IsTrackedAssembly).Subscribe(HandleAssemblyLoaded).AddTo(Anchors);
    }

    private bool IsTrackedAssembly(System.Reflection.Assembly assembly)
    {
        var assemblyName = assembly.GetName();
        if (assemblyName.Name.StartsWith(ResourceStrings.GetString(22931)) || assemblyName.Name.StartsWith(ResourceStrings.GetString(22970)))
        {
            // The check avoids building the interpolated message when debug logging is off.
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{ResourceStrings.GetString(22584)}{assembly}");
            }

            return false;
        }

        return true;
    }

    private void HandleAssemblyLoaded(System.Reflection.Assembly assembly)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{ResourceStrings.GetString(24440)}{assembly}");
        }

        // Assemblies that come from the event are added on the thread that raised AssemblyLoad,
        // which need not be the constructing thread.
        assemblies.Add(assembly);
    }
}
