/*
 * Resolves T from a Unity container while supplying one caller-given value, with an unnamed
 * overload and one that picks a registration by name.
 */
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism
{
    internal sealed class UnityFactory1Arg<T,T1> : IFactory<T, T1>, INamedFactory<T, T1>
    {
        private readonly IUnityContainer container;
        
        public UnityFactory1Arg(IUnityContainer container)
        {
            Guard.ArgumentNotNull(container, ResourceStrings.GetString(24250));
            this.container = container;
        }

        public T Create(T1 param1)
        {
            // DependencyOverride<T1> makes Unity use param1 wherever a dependency of type T1 is
            // needed during this one resolve, instead of resolving that dependency from the
            // container.
            return UnityContainerExtensions.Resolve<T>(container, new DependencyOverride<T1>(param1));
        }

        public T Create(string name, T1 param1)
        {
            return UnityContainerExtensions.Resolve<T>(container, name, new DependencyOverride<T1>(param1));
        }
    }
}
