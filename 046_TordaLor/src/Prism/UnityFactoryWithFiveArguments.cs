using System;
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism
{
    /// <summary>
    /// Unity.Container-based implementation of the <see cref="IFactory{TProduct,TParam1,TParam2,TParam3,TParam4,TParam5}"/> interface.
    /// </summary>
    /// <typeparam name="TProduct">Type of the product.</typeparam>
    /// <typeparam name="TParam1">Type of the first parameter.</typeparam>
    /// <typeparam name="TParam2">Type of the second parameter.</typeparam>
    /// <typeparam name="TParam3">Type of the third parameter.</typeparam>
    /// <typeparam name="TParam4">Type of the fourth parameter.</typeparam>
    /// <typeparam name="TParam5">Type of the fifth parameter.</typeparam>
    internal sealed class UnityFactoryWithFiveArguments<TProduct, TParam1, TParam2, TParam3, TParam4, TParam5> :
        IFactory<TProduct, TParam1, TParam2, TParam3, TParam4, TParam5>
    {
        private readonly IUnityContainer container;

        /// <summary>
        /// Initializes class instance.
        /// </summary>
        /// <param name="container">Dependency injection container to be used for creation of products.</param>
        public UnityFactoryWithFiveArguments(IUnityContainer container)
        {
            Guard.ArgumentNotNull(container, nameof(container));

            this.container = container;
        }

        public TProduct Create(TParam1 parameter1, TParam2 parameter2, TParam3 parameter3, TParam4 parameter4,
            TParam5 parameter5)
        {
            // Each value replaces every dependency of its type in this resolution, nested ones
            // included. The five types should differ, since arguments are matched by type and not
            // by order. Lifetime still follows the registration.
            return container.Resolve<TProduct>(new DependencyOverride<TParam1>(parameter1),
                new DependencyOverride<TParam2>(parameter2),
                new DependencyOverride<TParam3>(parameter3),
                new DependencyOverride<TParam4>(parameter4),
                new DependencyOverride<TParam5>(parameter5));
        }
    }
}
