using System;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyLoadTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies = new();

    public AssemblyLoadTracker()
    {
        var domain = AppDomain.CurrentDomain;
        Log.AddSuffix(StringTable.Lookup(23282) + domain.FriendlyName);

        var domainInfo = new
        {
            Domain = domain,
            domain.Id,
            domain.BaseDirectory,
            domain.IsFullyTrusted,
            domain.MonitoringTotalAllocatedMemorySize,
            domain.MonitoringTotalProcessorTime
        };
        Log.Info($"{StringTable.Lookup(23064)}{domainInfo}");

        Observable.Defer(() => domain.GetAssemblies().ToObservable())
            .Concat(Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(x => domain.AssemblyLoad += x, x => domain.AssemblyLoad -= x)
                .Select(x => x.EventArgs.LoadedAssembly))
            .Where(x =>
            {
                var assemblyName = x.GetName();
                if (assemblyName.Name.StartsWith("PresentationCore") || assemblyName.Name.StartsWith("PresentationFramework") || assemblyName.Name.StartsWith("System"))
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Ignoring assembly {x}");
                    }

                    return false;
                }

                return true;
            })
            .Subscribe(x =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Tracking assembly {x}");
                }

                assemblies.Add(x);
            })
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
