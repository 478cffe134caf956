/*
 * Resolves T from a Unity container with three caller-given values passed as type-keyed overrides,
 * offering both an unnamed and a named overload.
 */
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism
{
    internal sealed class UnityFactory3Args<T,T1,T2,T3> : IFactory<T, T1, T2, T3>, INamedFactory<T, T1, T2, T3>
    {
        private readonly IUnityContainer container;
        
        public UnityFactory3Args(IUnityContainer container)
        {
            Guard.ArgumentNotNull(container, ResourceStrings.GetString(24397));
            this.container = container;
        }

        public T Create(T1 param1, T2 param2, T3 param3)
        {
            // Overrides match by type, not by position: resolving a constructor (IA a, IB b, IC c)
            // with T1=IA, T2=IB and T3=IC injects param1, param2 and param3 into a, b and c.
            return UnityContainerExtensions.Resolve<T>(container, new DependencyOverride<T1>(param1), new DependencyOverride<T2>(param2), new DependencyOverride<T3>(param3));
        }

        public T Create(string name, T1 param1, T2 param2, T3 param3)
        {
            return UnityContainerExtensions.Resolve<T>(container, name, new DependencyOverride<T1>(param1), new DependencyOverride<T2>(param2), new DependencyOverride<T3>(param3));
        }
    }
}
