/*
 * Keeps a reactive list of the current application domain's assemblies whose names begin with one
 * of three configured prefixes. On construction it tags the log with the domain's friendly name,
 * logs the domain's setup and monitoring figures, and then subscribes once. That subscription
 * first emits the assemblies already loaded, then those announced later by AssemblyLoad. Each is
 * passed through IsInScope and added to the list. The subscription is registered with Anchors.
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
    private readonly ReactiveList<Assembly> assemblies = new ReactiveList<Assembly>();
    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;

    public AssemblyTracker()
    {
        var domain = AppDomain.CurrentDomain;
        Log.AddSuffix(StringTable.GetString(31577) + domain.FriendlyName);
        Log.Info($"{StringTable.GetString(31598)}{new DomainSetup<AppDomain, int, string, bool, long, TimeSpan>(domain, domain.Id, domain.BaseDirectory, domain.IsFullyTrusted, domain.MonitoringTotalAllocatedMemorySize, domain.MonitoringTotalProcessorTime)}");
        // Defer postpones GetAssemblies until subscription, which happens immediately below.
        var existingAssemblies = Observable.Defer(() => domain.GetAssemblies().ToObservable());
        var loadedAssemblies = Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(delegate (AssemblyLoadEventHandler h)
        {
            domain.AssemblyLoad += h;
        }, delegate (AssemblyLoadEventHandler h)
        {
            domain.AssemblyLoad -= h;
        }).Select((EventPattern<AssemblyLoadEventArgs> x) => x.EventArgs.LoadedAssembly);
        // Concat attaches the AssemblyLoad handler only after the existing assemblies have all
        // been emitted.
        existingAssemblies.Concat(loadedAssemblies).Where(IsInScope).Subscribe(AddAssembly).AddTo(base.Anchors);
    }

    private bool IsInScope(Assembly assembly)
    {
        AssemblyName assemblyName = assembly.GetName();
        // An assembly is in scope when its simple name starts with any of the three prefixes; all
        // others are logged and dropped.
        if (!assemblyName.Name.StartsWith(StringTable.GetString(31721)) && !assemblyName.Name.StartsWith(StringTable.GetString(31680)) && !assemblyName.Name.StartsWith(StringTable.GetString(31905)))
        {
            // The guard skips building the debug message when debug logging is off.
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{StringTable.GetString(25487)}{assembly}");
            }

            return false;
        }

        return true;
    }

    private void AddAssembly(Assembly assembly)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{StringTable.GetString(25655)}{assembly}");
        }

        assemblies.Add(assembly);
    }
}
