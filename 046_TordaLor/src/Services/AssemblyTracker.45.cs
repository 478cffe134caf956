/*
 * Keeps a reactive list of assemblies in the current application domain whose names match either
 * of two prefixes. The constructor logs details of the domain and adds the domain's name to log
 * output. It then feeds the already loaded assemblies, followed by any loaded later, through a
 * name filter. Each assembly that matches is appended to the list, and the subscription is
 * registered with Anchors.
 */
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
        var domain = AppDomain.CurrentDomain;
        Log.Info($"{StringResolver.GetString(19405)}{new AppDomainInfo<AppDomain, int, string, bool, long, TimeSpan>(domain, domain.Id, domain.BaseDirectory, domain.IsFullyTrusted, domain.MonitoringTotalAllocatedMemorySize, domain.MonitoringTotalProcessorTime)}");
        Log.AddSuffix(StringResolver.GetString(19353) + domain.FriendlyName);
        // Defer takes the GetAssemblies snapshot only when Subscribe runs. Concat attaches the
        // AssemblyLoad handler after the snapshot sequence completes, and the handler is detached
        // when the subscription is disposed.
        Observable.Defer(() => domain.GetAssemblies().ToObservable()).Concat(Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>((handler) => domain.AssemblyLoad += handler, (handler) => domain.AssemblyLoad -= handler).Select(static (eventPattern) => eventPattern.EventArgs.LoadedAssembly)).Where(ShouldTrack).Subscribe(HandleAssemblyLoaded).AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;

    /// <summary>
    /// Assemblies whose names match neither prefix are logged at debug level and skipped.
    /// </summary>
    private bool ShouldTrack(Assembly assembly)
    {
        var assemblyName = assembly.GetName();
        if (assemblyName.Name.StartsWith(StringResolver.GetString(19291)) || assemblyName.Name.StartsWith(StringResolver.GetString(19314)))
        {
            return true;
        }

        // The level check avoids building the logging closure when debug output is off.
        if (Log.IsDebugEnabled)
        {
            Log.Debug(() => $"{StringResolver.GetString(19260)}{assembly}");
        }

        return false;
    }

    private void HandleAssemblyLoaded(Assembly assembly)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug(() => $"{StringResolver.GetString(19089)}{assembly}");
        }

        assemblies.Add(assembly);
    }
}
