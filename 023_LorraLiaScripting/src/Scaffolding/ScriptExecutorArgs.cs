/*
 * Init-only record bundling what a script executor receives: the container, shared services and
 * item context.
 */
using Unity;
using LorraLia.Shared;
using LorraLia.Shared.Model;

namespace LorraLia.Scripting.Scaffolding
{
    public sealed record ScriptExecutorArgs
    {
        public IUnityContainer Container { get; init; }
        
        public IEyeSharedServices Services { get; init; }
        
        public IEyeContext Context { get; init; }

        /// <summary>
        /// Lets callers write var (container, services, context) = args;
        /// </summary>
        public void Deconstruct(out IUnityContainer Container, out IEyeSharedServices Services, out IEyeContext Context)
        {
            Container = this.Container;
            Services = this.Services;
            Context = this.Context;
        }
    }
}
