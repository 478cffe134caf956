/*
 * Keeps an observable list of the assemblies in the AppDomain that is current when the object is
 * constructed. It first replays the assemblies already loaded, then adds each assembly raised by
 * AssemblyLoad, skipping mscorlib and mscordbi names. The list fills through one subscription made
 * in the constructor and kept in Anchors.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
    {
        private readonly ReactiveList<Assembly> assemblies = new ReactiveList<Assembly>();

        public AssemblyTracker()
        {
            AppDomain moduleInitialAppDomain = AppDomain.CurrentDomain;
            Log.Info($"[AssemblyTracker] Initializing Assembly tracker in AppDomain - registering exising assemblies, domain description: {new
            {
                AppDomain = moduleInitialAppDomain,
                AppDomainId = moduleInitialAppDomain.Id,
                AppDomainDir = moduleInitialAppDomain.BaseDirectory,
                AppDomainIsTrusted = moduleInitialAppDomain.IsFullyTrusted,
                AppDomainMemory = moduleInitialAppDomain.MonitoringTotalAllocatedMemorySize,
                AppDomainTotalData = moduleInitialAppDomain.MonitoringTotalProcessorTime
            }}");
            Log.AddSuffix($"DM={moduleInitialAppDomain.FriendlyName}");
            // Defer takes the GetAssemblies snapshot when the subscription starts, not when this
            // line runs. Concat subscribes to it first, so existing assemblies enter the list
            // before any newly loaded ones.
            IObservable<Assembly> alreadyAppliedAssemblies = Observable.Defer(() => moduleInitialAppDomain.GetAssemblies().ToObservable());
            // The add and remove delegates attach the AssemblyLoad handler when the subscription
            // starts and detach it when the subscription is disposed. Only the loaded assembly is
            // kept from each event.
            IObservable<Assembly> newAssemblies = Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(delegate(AssemblyLoadEventHandler x)
            {
                moduleInitialAppDomain.AssemblyLoad += x;
            }, delegate(AssemblyLoadEventHandler x)
            {
                moduleInitialAppDomain.AssemblyLoad -= x;
            }).Select((EventPattern<AssemblyLoadEventArgs> x) => x.EventArgs.LoadedAssembly);
            (from a in alreadyAppliedAssemblies.Concat(newAssemblies)
             where IsTrackedAssembly(a)
             select a).Subscribe(delegate(Assembly x)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[AssemblyTracker] Loaded assembly {x}");
                }
                assemblies.Add(x);
            }).AddTo(Anchors);
        }

        public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;

        private bool IsTrackedAssembly(Assembly assembly)
        {
            AssemblyName assemblyName = assembly.GetName();
            // Matching is by name prefix. For example, System.Core is tracked, while mscorlib and
            // any name starting with mscordbi return false.
            if (!assemblyName.Name.StartsWith("mscordbi") && !assemblyName.Name.StartsWith("mscorlib"))
            {
                return true;
            }
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[AssemblyTracker] Skipping assembly {assembly}");
            }
            return false;
        }
    }
}
