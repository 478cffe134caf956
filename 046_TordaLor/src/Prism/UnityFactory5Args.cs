/*
 * Resolves T from a Unity container with five caller-given values as type-keyed overrides. Only
 * the default registration of T is reachable here.
 */
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism
{
    internal sealed class UnityFactory5Args<T,T1,T2,T3,T4,T5> : IFactory<T, T1, T2, T3, T4, T5>
    {
        private readonly IUnityContainer container;
        
        public UnityFactory5Args(IUnityContainer container)
        {
            Guard.ArgumentNotNull(container, ResourceStrings.GetString(24439));
            this.container = container;
        }

        public T Create(T1 param1, T2 param2, T3 param3, T4 param4, T5 param5)
        {
            // The five overrides are built fresh on every call, so values passed to one Create
            // never leak into another.
            return UnityContainerExtensions.Resolve<T>(container, new DependencyOverride<T1>(param1), new DependencyOverride<T2>(param2), new DependencyOverride<T3>(param3), new DependencyOverride<T4>(param4), new DependencyOverride<T5>(param5));
        }
    }
}
