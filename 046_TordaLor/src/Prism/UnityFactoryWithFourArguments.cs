using System;
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism
{
    /// <summary>
    /// Unity.Container-based implementation of the <see cref="IFactory{TProduct,TParam1,TParam2,TParam3,TParam4}"/> interface.
    /// </summary>
    /// <typeparam name="TProduct">Type of the product.</typeparam>
    /// <typeparam name="TParam1">Type of the first parameter.</typeparam>
    /// <typeparam name="TParam2">Type of the second parameter.</typeparam>
    /// <typeparam name="TParam3">Type of the third parameter.</typeparam>
    /// <typeparam name="TParam4">Type of the fourth parameter.</typeparam>
    internal sealed class UnityFactoryWithFourArguments<TProduct, TParam1, TParam2, TParam3, TParam4> : IFactory<TProduct, TParam1, TParam2, TParam3, TParam4>
    {
        private readonly IUnityContainer container;

        /// <summary>
        /// Initializes class instance.
        /// </summary>
        /// <param name="container">Dependency injection container to be used for creation of products.</param>
        public UnityFactoryWithFourArguments(IUnityContainer container)
        {
            Guard.ArgumentNotNull(container, nameof(container));

            this.container = container;
        }

        public TProduct Create(TParam1 parameter1, TParam2 parameter2, TParam3 parameter3, TParam4 parameter4)
        {
            // Values are bound by type, not by constructor position. They also reach dependencies
            // of nested objects built during this resolution. Repeating a type among TParam1 to
            // TParam4 leaves it open which value a parameter gets.
            return container.Resolve<TProduct>(new DependencyOverride<TParam1>(parameter1),
                new DependencyOverride<TParam2>(parameter2),
                new DependencyOverride<TParam3>(parameter3),
                new DependencyOverride<TParam4>(parameter4));
        }
    }
}
