/*
 * Resolves T from a Unity container with four caller-given values as type-keyed overrides. This
 * class has no named overload, so only the default registration of T is resolved.
 */
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism
{
    internal sealed class UnityFactory4Args<T,T1,T2,T3,T4> : IFactory<T, T1, T2, T3, T4>
    {
        private readonly IUnityContainer container;
        
        public UnityFactory4Args(IUnityContainer container)
        {
            Guard.ArgumentNotNull(container, ResourceStrings.GetString(24391));
            this.container = container;
        }

        public T Create(T1 param1, T2 param2, T3 param3, T4 param4)
        {
            // Each DependencyOverride replaces the container's own resolution for its type, for
            // this call only.
            return UnityContainerExtensions.Resolve<T>(container, new DependencyOverride<T1>(param1), new DependencyOverride<T2>(param2), new DependencyOverride<T3>(param3), new DependencyOverride<T4>(param4));
        }
    }
}
