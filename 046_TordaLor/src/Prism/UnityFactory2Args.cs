/*
 * Resolves T from a Unity container with two caller-given values, each supplied as a
 * DependencyOverride keyed by its type. A constructor parameter of type T1 therefore gets param1,
 * and one of type T2 gets param2.
 */
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism
{
    internal sealed class UnityFactory2Args<T,T1,T2> : IFactory<T, T1, T2>, INamedFactory<T, T1, T2>
    {
        private readonly IUnityContainer container;
        
        public UnityFactory2Args(IUnityContainer container)
        {
            Guard.ArgumentNotNull(container, ResourceStrings.GetString(24377));
            this.container = container;
        }

        public T Create(T1 param1, T2 param2)
        {
            return UnityContainerExtensions.Resolve<T>(container, new DependencyOverride<T1>(param1), new DependencyOverride<T2>(param2));
        }

        public T Create(string name, T1 param1, T2 param2)
        {
            // The name selects which registration of T is resolved; the overrides apply exactly as
            // in the unnamed overload.
            return UnityContainerExtensions.Resolve<T>(container, name, new DependencyOverride<T1>(param1), new DependencyOverride<T2>(param2));
        }
    }
}
