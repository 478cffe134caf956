/*
 * Keeps a reactive list of the assemblies in the current AppDomain. The list is filled first with
 * the assemblies already loaded, then with each one loaded later, and it skips any assembly whose
 * name reports itself as code-generated. The constructor logs details of the domain and adds the
 * subscription to Anchors.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
    {
        private readonly ReactiveList<Assembly> assemblies = new();

        public AssemblyTracker()
        {
            var currentDomain = AppDomain.CurrentDomain;
            Log.AddSuffix($"AppDomain - {currentDomain.FriendlyName}");
            Log.Info($"Current AppDomain: {new { currentDomain, currentDomain.Id, currentDomain.BaseDirectory, currentDomain.IsFullyTrusted, currentDomain.MonitoringTotalAllocatedMemorySize, currentDomain.MonitoringTotalProcessorTime }}");
            
            // Defer delays GetAssemblies until Subscribe runs, so the snapshot is taken at
            // subscription time rather than when the observable is built.
            var loadedAssemblies = Observable.Defer(() => currentDomain.GetAssemblies().ToObservable());
                var futureAssemblies = Observable
                    .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
                        x => currentDomain.AssemblyLoad += x,
                        x => currentDomain.AssemblyLoad -= x)
                    .Select(x => x.EventArgs.LoadedAssembly);
            
            // Concat subscribes to the AssemblyLoad event only after the whole snapshot has been
            // emitted, so existing assemblies always come before newly loaded ones.
            loadedAssemblies.Concat(futureAssemblies)
                .Where(x =>
                {
                    var name = x.GetName();
                    var result = name.IsCodeGenerated();
                    if (result)
                    {
                        // Checking IsDebugEnabled first avoids building the interpolated message
                        // when debug output is off.
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"Excluding codegen-generated assembly: {name}, {x}");
                        }
                    }

                    return !result;
                })
                .Subscribe(x =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"New assembly found: {x}");
                    }

                    // For later loads this runs on whichever thread raised AssemblyLoad.
                    assemblies.Add(x);
                }).AddTo(Anchors);
        }

        public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
    }
}
