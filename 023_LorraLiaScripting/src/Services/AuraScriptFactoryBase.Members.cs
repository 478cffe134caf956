using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Disposables;
using System.Reflection;
using LorraLia.Repl;
using LorraLia.Repl.Visitors;
using LorraLia.Scripting.Api;
using TordaLor.Prism;
using Unity;

namespace LorraLia.Scripting.Services
{
    /// <summary>
    /// Scripts are made by the engine's script factory; each gets the sandbox type as its host object type,
    /// references to the assemblies that sandbox is built from, and the visitors held here at that moment.
    /// </summary>
    public abstract partial class AuraScriptFactoryBase
    {
        private readonly IFactory<IAuraScript, AuraScriptArgs> scriptFactory;
        private readonly object gate = new();

        protected AuraScriptFactoryBase(IUnityContainer container, IFactory<IAuraScript, AuraScriptArgs> scriptFactory)
        {
            Container = container;
            this.scriptFactory = scriptFactory;
            Visitors = ImmutableArray<IAuraScriptVisitor>.Empty;
            RuntimeVisitors = ImmutableArray<IAuraScriptRuntimeVisitor>.Empty;
        }

        protected IUnityContainer Container { get; }

        public IAuraScript Create<TSandbox>(AuraScriptArgs args)
            where TSandbox : IAuraScriptSandbox
        {
            var script = scriptFactory.Create(args with { HostObjectType = typeof(TSandbox) });
            script.AddAssemblies(GetSandboxAssemblies(typeof(TSandbox)));
            if (!Visitors.IsEmpty)
            {
                script.AddVisitors(Visitors.ToArray());
            }

            if (!RuntimeVisitors.IsEmpty)
            {
                script.Manager.AddVisitors(RuntimeVisitors.ToArray());
            }

            Postprocess(script);
            return script;
        }

        public IDisposable AddVisitors(params IAuraScriptVisitor[] visitors)
        {
            lock (gate)
            {
                Visitors = Visitors.AddRange(visitors);
            }

            return Disposable.Create(() =>
            {
                lock (gate)
                {
                    Visitors = Visitors.RemoveRange(visitors);
                }
            });
        }

        public IDisposable AddRuntimeVisitors(params IAuraScriptRuntimeVisitor[] visitors)
        {
            lock (gate)
            {
                RuntimeVisitors = RuntimeVisitors.AddRange(visitors);
            }

            return Disposable.Create(() =>
            {
                lock (gate)
                {
                    RuntimeVisitors = RuntimeVisitors.RemoveRange(visitors);
                }
            });
        }

        /// <summary>
        /// Assemblies of the sandbox type, its base types and interfaces, and the assemblies these reference,
        /// so that the script can use every member of its globals.
        /// </summary>
        private static Assembly[] GetSandboxAssemblies(Type sandboxType)
        {
            var types = new List<Type>();
            for (var type = sandboxType; type != null; type = type.BaseType)
            {
                types.Add(type);
            }

            types.AddRange(sandboxType.GetInterfaces());
            var assemblies = types.Select(x => x.Assembly).Distinct().ToList();
            return assemblies
                .Concat(assemblies.SelectMany(x => x.GetReferencedAssemblies()).Select(Assembly.Load))
                .Distinct()
                .ToArray();
        }
    }
}
