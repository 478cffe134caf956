/*
 * Collects the assemblies of the current AppDomain into a list that observers can watch.
 * Assemblies already loaded are emitted first, then each one loaded later is appended when the
 * AssemblyLoad event fires. Names starting with any of three excluded prefixes are dropped before
 * they reach the list. The pipeline is built once in the constructor and its subscription is
 * registered with Anchors.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reflection;
using log4net;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;

#pragma warning disable 8765

// ReSharper disable once CheckNamespace
namespace TordaLor.Services
{
    internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
    {
        private readonly ReactiveList<Assembly> assemblies = new ReactiveList<Assembly>();

        public AssemblyTracker()
        {
            var domain = AppDomain.CurrentDomain;
            // Tags this logger with the domain name, then logs a one-off snapshot of the domain's
            // identity, trust and monitoring counters.
            Log.AddSuffix($"AppDomain {domain.FriendlyName}");
            Log.Info($"Detected AppDomain {new { domain, domain.Id, domain.BaseDirectory, domain.IsFullyTrusted, domain.MonitoringTotalAllocatedMemorySize, domain.MonitoringTotalProcessorTime } }");
            
            
            // Matched by prefix, so a name like Newtonsoft.Json.Bson is excluded too.
            const string firstExcludedPrefix = "Vanara.PInvoke.Shell32";
            const string secondExcludedPrefix = "poeapi";
            const string thirdExcludedPrefix = "Newtonsoft.Json";

            // Defer delays GetAssemblies until subscription, so the snapshot is taken when the
            // pipeline starts rather than when the observable is built.
            IObservable<Assembly> existingAssemblies =
                Observable
                    .Defer(() => domain.GetAssemblies().ToObservable());
            
            IObservable<Assembly> loadedAssemblies =
                Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(x => domain.AssemblyLoad += x, x => domain.AssemblyLoad -= x)
                    .Select(x => x.EventArgs.LoadedAssembly);

            // Concat subscribes to the load event only after the whole snapshot has been emitted,
            // so existing assemblies always come first.
            existingAssemblies.Concat(loadedAssemblies)   
                .Where(
                    x =>
                    {
                        var assemblyName = x.GetName();
                        if (!assemblyName.Name.StartsWith(firstExcludedPrefix) &&
                            !assemblyName.Name.StartsWith(secondExcludedPrefix) &&
                            !assemblyName.Name.StartsWith(thirdExcludedPrefix))
                        {
                            return true;
                        }
                    
                        // The level check skips building the message string when debug logging is
                        // off.
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"Will not track assemblies from this AppDomain: {x}");
                        }
                        return false;
                    })
                .Subscribe(x =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Detected assembly in AppDomain: {x}");
                    }
                    assemblies.Add(x);
                })
                .AddTo(Anchors);
        } 

        public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
    }
}
