/*
 * Creates products by resolving TProduct from the Unity container given at construction, using the
 * default or a named registration.
 */
using TordaLor.Caching;
using Unity;

namespace TordaLor.Prism
{
    internal sealed class UnityFactory<TProduct> : INamedFactory<TProduct>, ICachingProxyFactory<TProduct>, IFactory<TProduct>
    {
        private readonly IUnityContainer container;

        public UnityFactory(IUnityContainer container)
        {
            Guard.ArgumentNotNull(container, nameof(container));

            this.container = container;
        }

        public TProduct Create()
        {
            return container.Resolve<TProduct>();
        }

        public TProduct Create(string name)
        {
            // The name selects a named registration instead of the default one.
            return container.Resolve<TProduct>(name);
        }
    }
}
