using System;
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism
{
    /// <summary>
    /// Unity.Container-based implementation of the <see cref="IFactory{TProduct,TParam1,TParam2,TParam3}"/> interface.
    /// </summary>
    /// <typeparam name="TProduct">Type of the product.</typeparam>
    /// <typeparam name="TParam1">Type of the first parameter.</typeparam>
    /// <typeparam name="TParam2">Type of the second parameter.</typeparam>
    /// <typeparam name="TParam3">Type of the third parameter.</typeparam>
    internal sealed class UnityFactoryWithThreeArguments<TProduct, TParam1, TParam2, TParam3> : IFactory<TProduct, TParam1, TParam2, TParam3>,
        INamedFactory<TProduct, TParam1, TParam2, TParam3>
    {
        private readonly IUnityContainer container;

        /// <summary>
        /// Initializes class instance.
        /// </summary>
        /// <param name="container">Dependency injection container to be used for creation of products.</param>
        public UnityFactoryWithThreeArguments(IUnityContainer container)
        {
            Guard.ArgumentNotNull(container, nameof(container));

            this.container = container;
        }

        public TProduct Create(TParam1 parameter1, TParam2 parameter2, TParam3 parameter3)
        {
            // Each override applies to every dependency of its type anywhere in this resolution.
            // Repeated type arguments make the values indistinguishable, because they are matched
            // by type rather than by position.
            return container.Resolve<TProduct>(new DependencyOverride<TParam1>(parameter1),
                new DependencyOverride<TParam2>(parameter2),
                new DependencyOverride<TParam3>(parameter3));
        }

        public TProduct Create(string name, TParam1 parameter1, TParam2 parameter2, TParam3 parameter3)
        {
            // The named registration is resolved with the same type-matched overrides as the
            // unnamed overload.
            return container.Resolve<TProduct>(name,
                new DependencyOverride<TParam1>(parameter1),
                new DependencyOverride<TParam2>(parameter2),
                new DependencyOverride<TParam3>(parameter3));
        }
    }
}
