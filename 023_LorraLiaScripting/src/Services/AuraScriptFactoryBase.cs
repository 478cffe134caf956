/*
 * Creates aura scripts and holds the compile-time and runtime visitors applied to them. Every
 * parameterless or argument-only Create overload ends in Create<TSandbox>(AuraScriptArgs), with
 * IAuraScriptSandbox and AuraScriptArgs.Empty as defaults. Visitors are added by resolving all
 * container registrations of a type, and the IDisposable that comes back is the one AddVisitors or
 * AddRuntimeVisitors returns.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using LorraLia.Repl;
using LorraLia.Repl.Visitors;
using LorraLia.Scripting.Api;
using LorraLia.Scripting.DependencyInjection;
using LorraLia.Scripting.Rewriters;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.Scripting.Services
{
    public abstract partial class AuraScriptFactoryBase : IAuraScriptFactory
    {
        public IAuraScript Create()
        {
            return Create<IAuraScriptSandbox>();
        }
        
        public IAuraScript Create(AuraScriptArgs param1)
        {
            return Create<IAuraScriptSandbox>(param1);
        }
        
        public IAuraScript Create<TSandbox>()
            where TSandbox: IAuraScriptSandbox
        {
            return Create<TSandbox>(AuraScriptArgs.Empty);
        }
        
        public ImmutableArray<IAuraScriptVisitor> Visitors { get; private set; }
        public ImmutableArray<IAuraScriptRuntimeVisitor> RuntimeVisitors { get; private set; }

        /// <summary>
        /// Resolves every registration of T from Container and adds them as one batch.
        /// </summary>
        public IDisposable AddVisitor<T>() where T : IAuraScriptVisitor
        {
            return AddVisitors(Container.ResolveAll<T>().Cast<IAuraScriptVisitor>().ToArray());
        }
        
        public IDisposable AddRuntimeVisitor<T>() where T : IAuraScriptRuntimeVisitor
        {
            return AddRuntimeVisitors(Container.ResolveAll<T>().Cast<IAuraScriptRuntimeVisitor>().ToArray());
        }

        /// <summary>
        /// Hook called with a created script; the base version does nothing.
        /// </summary>
        protected virtual void Postprocess(IAuraScript script)
        {
            //nop
        }
    }
}
