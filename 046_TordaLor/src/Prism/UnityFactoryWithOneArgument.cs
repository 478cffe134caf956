using System;
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism
{
    /// <summary>
    /// Unity.Container-based implementation of the <see cref="IFactory{TProduct,TParameter}"/> interface.
    /// </summary>
    /// <typeparam name="TProduct">Type of the product.</typeparam>
    /// <typeparam name="TParameter">Type of the parameter.</typeparam>
    internal sealed class UnityFactoryWithOneArgument<TProduct, TParameter> : IFactory<TProduct, TParameter>,
        INamedFactory<TProduct, TParameter>
    {
        private readonly IUnityContainer container;

        /// <summary>
        /// Initializes class instance.
        /// </summary>
        /// <param name="container">Dependency injection container to be used for creation of products.</param>
        public UnityFactoryWithOneArgument(IUnityContainer container)
        {
            Guard.ArgumentNotNull(container, nameof(container));

            this.container = container;
        }

        public TProduct Create(TParameter parameter)
        {
            // The override supplies this value for every dependency of type TParameter in this
            // resolution, including those of nested objects, not just the product's constructor.
            return container.Resolve<TProduct>(new DependencyOverride<TParameter>(parameter));
        }

        public TProduct Create(string name, TParameter parameter)
        {
            // Same override as above, applied to the registration made under this name.
            return container.Resolve<TProduct>(name, new DependencyOverride<TParameter>(parameter));
        }
    }
}
