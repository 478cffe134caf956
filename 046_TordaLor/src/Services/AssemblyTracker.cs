/*
 * Collects the assemblies of the current application domain into a reactive list, first those
 * already loaded, then each one loaded later. Both sources feed one stream that drops
 * code-generated assemblies and passes the rest to RegisterAssembly. The subscription is added to
 * Anchors, so disposal ends tracking.
 */
using System;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies = new ReactiveList<Assembly>();
        
    public AssemblyTracker()
    {
        var domain = AppDomain.CurrentDomain;
        Log.AddSuffix(StringResources.GetString(26969) + domain.FriendlyName);
        Log.Info($"{StringResources.GetString(26991)}{new { Domain = domain, domain.Id, domain.BaseDirectory, domain.IsFullyTrusted, domain.MonitoringTotalAllocatedMemorySize, domain.MonitoringTotalProcessorTime }}");
        // Defer delays the GetAssemblies snapshot until subscription rather than taking it here.
        var existingAssemblies = Observable.Defer(() => domain.GetAssemblies().ToObservable());
        var loadedAssemblies = Observable
            .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(x => domain.AssemblyLoad += x, x => domain.AssemblyLoad -= x)
            .Select(x => x.EventArgs.LoadedAssembly);
        // Concat emits the whole snapshot first, then switches to live AssemblyLoad events.
        existingAssemblies.Concat(loadedAssemblies).Where(IsAcceptableAssembly).Subscribe(RegisterAssembly).AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;

    private bool IsAcceptableAssembly(Assembly assembly)
    {
        var assemblyName = assembly.GetName();
        // Code-generated assemblies are rejected; the debug message is only built when debug
        // logging is on.
        if (assemblyName.IsCodeGenerated())
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{StringResources.GetString(27075)}{assemblyName}{StringResources.GetString(27129)}{assembly}");
            }

            return false;
        }

        return true;
    }

    private void RegisterAssembly(Assembly assembly)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{StringResources.GetString(27051)}{assembly}");
        }

        assemblies.Add(assembly);
    }
}
