/*
 * Resolves T from a Unity container on each call, either the default registration or the one
 * chosen by name. The container is checked through Guard, then kept for every later resolve.
 */
using TordaLor.Caching;
using Unity;

namespace TordaLor.Prism
{
    internal sealed class UnityFactory<T> : INamedFactory<T>, ICachingProxyFactory<T>, IFactory<T>
    {
        private readonly IUnityContainer container;

        public UnityFactory(IUnityContainer container)
        {
            Guard.ArgumentNotNull(container, ResourceStrings.GetString(24233));
            this.container = container;
        }

        public T Create()
        {
            return UnityContainerExtensions.Resolve<T>(container);
        }

        public T Create(string name)
        {
            return UnityContainerExtensions.Resolve<T>(container, name);
        }
    }
}
