/*
 * Keeps a live list of the current app domain's assemblies whose names start with "TordaLor" or
 * "Poe.". Assemblies already loaded go in first, and each later AssemblyLoad event passes through
 * the same filter into the list. The subscription is tied to Anchors.
 */
using System;
using System.Linq;
using DynamicData;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System.Reflection;
using System.Reactive.Linq;

namespace TordaLor.Services;

internal sealed class OwnAssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies = new();

    public OwnAssemblyTracker()
    {
        var domain =  AppDomain.CurrentDomain;
        Log.AddSuffix("Domain: " +  domain.FriendlyName);
        Log.Info($"App domain: {new { domain, domain.Id, domain.BaseDirectory, domain.IsFullyTrusted, domain.MonitoringTotalAllocatedMemorySize, domain.MonitoringTotalProcessorTime }}");
        
        // Defer takes the GetAssemblies snapshot only at subscription. Concat attaches the
        // AssemblyLoad handler only after that snapshot has been replayed, so existing assemblies
        // enter the list before newly loaded ones.
        Observable
            .Defer(() => domain.GetAssemblies().ToObservable())
            .Concat(
                Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
                        x => domain.AssemblyLoad += x,
                        x => domain.AssemblyLoad -= x)
                    .Select(x => x.EventArgs.LoadedAssembly))
            .Where(x =>
            {
                var assemblyName = x.GetName();
                // This checks prefixes on the simple name: "TordaLor.Core" passes, while
                // "System.Linq" goes to the debug log and is dropped.
                if (assemblyName.Name.StartsWith("TordaLor") || assemblyName.Name.StartsWith("Poe."))
                {
                    return true;
                }

                if (Log.IsDebugEnabled) Log.Debug($"Ignoring not-important assembly {x}");
                return false;
            })
            .Subscribe(x =>
            {
                if (Log.IsDebugEnabled) Log.Debug($"Tracking assembly {x}");
                assemblies.Add(x);
            })
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
