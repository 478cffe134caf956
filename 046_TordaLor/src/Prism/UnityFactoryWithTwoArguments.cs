using System;
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism
{
    /// <summary>
    /// Unity.Container-based implementation of the <see cref="IFactory{TProduct,TParam1,TParam2}"/> interface.
    /// </summary>
    /// <typeparam name="TProduct">Type of the product.</typeparam>
    /// <typeparam name="TParam1">Type of the first parameter.</typeparam>
    /// <typeparam name="TParam2">Type of the second parameter.</typeparam>
    internal sealed class UnityFactoryWithTwoArguments<TProduct, TParam1, TParam2> : IFactory<TProduct, TParam1, TParam2>,
        INamedFactory<TProduct, TParam1, TParam2>
    {
        private readonly IUnityContainer container;

        /// <summary>
        /// Initializes class instance.
        /// </summary>
        /// <param name="container">Dependency injection container to be used for creation of products.</param>
        public UnityFactoryWithTwoArguments(IUnityContainer container)
        {
            Guard.ArgumentNotNull(container, nameof(container));

            this.container = container;
        }

        public TProduct Create(TParam1 parameter1, TParam2 parameter2)
        {
            // Arguments are matched by type, not position. If TParam1 and TParam2 are the same
            // type, both overrides target the same dependencies, and argument order does not
            // decide which value a parameter receives.
            return container.Resolve<TProduct>(new DependencyOverride<TParam1>(parameter1),
                new DependencyOverride<TParam2>(parameter2));
        }

        public TProduct Create(string name, TParam1 parameter1, TParam2 parameter2)
        {
            // The overrides also reach nested dependencies of the named registration.
            return container.Resolve<TProduct>(name,
                new DependencyOverride<TParam1>(parameter1),
                new DependencyOverride<TParam2>(parameter2));
        }
    }
}
