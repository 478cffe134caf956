/*
 * Keeps a reactive list of assemblies in the current application domain whose names start with one
 * of three prefixes fetched from StringResolver. The constructor logs domain details first. It
 * then feeds the already-loaded assemblies, followed by later AssemblyLoad events, through
 * ShouldTrack into AddAssembly, and ties that subscription to Anchors.
 */
using System;
using TordaLor;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System.Reactive.Linq;
using System.Reflection;
namespace TordaLor.Services {
internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker {
private readonly ReactiveList<Assembly> assemblies = new ReactiveList<Assembly>();
public IReadOnlyReactiveList<Assembly> Assemblies {
    get {
        return assemblies;
    }
}
public AssemblyTracker() {
var domain = AppDomain.CurrentDomain;
Log.AddSuffix(StringResolver.Resolve(31207) + domain.FriendlyName);
Log.Info(StringResolver.Resolve(30801) + new DomainSnapshot<AppDomain, int, string, bool, long, TimeSpan>(domain, domain.Id, domain.BaseDirectory, domain.IsFullyTrusted, domain.MonitoringTotalAllocatedMemorySize, domain.MonitoringTotalProcessorTime));
// Defer postpones the GetAssemblies call until subscription, and Concat subscribes to the load
// event only after that list has been emitted.
var alreadyLoaded = Observable.Defer(() => domain.GetAssemblies().ToObservable());
var newlyLoaded = Observable
    .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(h => domain.AssemblyLoad += h, h => domain.AssemblyLoad -= h)
    .Select(x => x.EventArgs.LoadedAssembly);
alreadyLoaded
    .Concat(newlyLoaded)
    .Where(ShouldTrack)
    .Subscribe(AddAssembly)
    .AddTo(Anchors);
}
private bool ShouldTrack(Assembly assembly) {
AssemblyName assemblyName = assembly.GetName();
if (assemblyName.Name.StartsWith(StringResolver.Resolve(31053)) || assemblyName.Name.StartsWith(StringResolver.Resolve(31069)) || assemblyName.Name.StartsWith(StringResolver.Resolve(32445))) {
	return true;
}
// Checking IsDebugEnabled first avoids building the message when debug logging is off.
if (Log.IsDebugEnabled) {
	Log.Debug(StringResolver.Resolve(32487) + assembly);
}
return false;
}
private void AddAssembly(Assembly assembly) {
if (Log.IsDebugEnabled) {
	Log.Debug(StringResolver.Resolve(32383) + assembly);
}
assemblies.Add(assembly);
}
}
}
