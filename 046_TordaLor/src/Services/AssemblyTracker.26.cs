/*
 * Keeps an observable list of the current application domain's assemblies. It holds those already
 * loaded when the tracker is built and then each one loaded later, but skips any whose simple name
 * starts with one of three prefixes read from resource strings. The constructor tags the log with
 * the domain's friendly name and logs a snapshot of domain properties. It then subscribes one
 * stream that feeds HandleAssembly, and adds that subscription to Anchors.
 */
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System;
using System.Reactive.Linq;
using System.Reflection;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies = new ReactiveList<Assembly>();

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;

    public AssemblyTracker()
    {
        var appDomain = AppDomain.CurrentDomain;
        Log.AddSuffix(ResourceStrings.LookupString(6633) + appDomain.FriendlyName);

        var domainInfo = new
        {
            appDomain,
            appDomain.Id,
            appDomain.BaseDirectory,
            appDomain.IsFullyTrusted,
            appDomain.MonitoringTotalAllocatedMemorySize,
            appDomain.MonitoringTotalProcessorTime
        };
        Log.Info($"{ResourceStrings.LookupString(6581)}{domainInfo}");

        // Defer postpones GetAssemblies until subscription, so the snapshot is taken when the
        // stream below is subscribed.
        var existingAssemblies = Observable.Defer(() => appDomain.GetAssemblies().ToObservable());
        var loadedAssemblies = Observable
            .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
                handler => appDomain.AssemblyLoad += handler,
                handler => appDomain.AssemblyLoad -= handler)
            .Select(x => x.EventArgs.LoadedAssembly);

        // Concat subscribes to the load event only after the existing assemblies have been
        // emitted, so the list holds the earlier assemblies first.
        existingAssemblies
            .Concat(loadedAssemblies)
            .Where(ShouldTrack)
            .Subscribe(HandleAssembly)
            .AddTo(Anchors);
    }

    /// <summary>
    /// Rejects a name that starts with any of the three prefixes, logging it at debug level.
    /// </summary>
    private bool ShouldTrack(Assembly assembly)
    {
        var assemblyName = assembly.GetName();
        if (assemblyName.Name.StartsWith(ResourceStrings.LookupString(6452)) ||
            assemblyName.Name.StartsWith(ResourceStrings.LookupString(7926)) ||
            assemblyName.Name.StartsWith(ResourceStrings.LookupString(7923)))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{ResourceStrings.LookupString(7724)}{assembly}");
            }

            return false;
        }

        return true;
    }

    private void HandleAssembly(Assembly assembly)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{ResourceStrings.LookupString(7804)}{assembly}");
        }

        // Appends without checking for duplicates. For live loads this runs on whichever thread
        // raised AssemblyLoad.
        assemblies.Add(assembly);
    }
}
