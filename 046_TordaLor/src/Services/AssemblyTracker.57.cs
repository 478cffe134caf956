/*
 * Collects the loaded assemblies of the current AppDomain whose names start with "TordaLor." or
 * "TordaLor_" into a reactive list that callers read through Assemblies. The constructor logs the
 * domain's details, then emits the assemblies already loaded, followed by those reported by later
 * AssemblyLoad events. Both sources pass through one name filter. The subscription is added to
 * Anchors rather than kept in a field.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Unity;
using ReactiveObject = ReactiveUI.ReactiveObject;

namespace TordaLor.Services
{
    internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
    {
        private readonly ReactiveList<System.Reflection.Assembly> assemblies = new ReactiveList<System.Reflection.Assembly>();

        public AssemblyTracker()
        {
            var appDomain = AppDomain.CurrentDomain;
            
            Log.AddSuffix($"AppDomain: {appDomain.FriendlyName}");
            Log.Info($"\n{(new { appDomain, appDomain.Id, appDomain.BaseDirectory, appDomain.IsFullyTrusted, appDomain.MonitoringTotalAllocatedMemorySize, appDomain.MonitoringTotalProcessorTime })}");
            
            // Defer makes GetAssemblies run when the chain is subscribed, not when it is built.
            var a = Observable.Defer(() => appDomain
                .GetAssemblies()
                .ToObservable());

            var b = Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(e => appDomain.AssemblyLoad += e, e => appDomain.AssemblyLoad -= e)
                .Select(x => x.EventArgs.LoadedAssembly);

            // Concat subscribes to the load events only after every already-loaded assembly has
            // been emitted, so those come first in the list.
            a.Concat(b)
                .Where(assembly =>
                {
                    var assemblyName = assembly.GetName();
                    
                    // Only names with the "TordaLor." or "TordaLor_" prefix are kept; the
                    // comparison is culture-sensitive and case-sensitive.
                    if (assemblyName.Name.StartsWith("TordaLor.") || assemblyName.Name.StartsWith("TordaLor_"))
                    {
                        return true;
                    }

                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Skipping {assembly}");
                    }

                    return false;
                })
                .Subscribe(assembly =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Tracking {assembly}");
                    }
                    assemblies.Add(assembly);
                })
                .AddTo(Anchors);
        }

        public IReadOnlyReactiveList<System.Reflection.Assembly> Assemblies => assemblies;
    }
}
