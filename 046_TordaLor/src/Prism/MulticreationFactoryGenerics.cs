/*
 * Adapts a Unity container to factory interfaces that take one to five constructor arguments. Each
 * Create call resolves T from the container and passes every argument as a DependencyOverride
 * keyed by its type parameter, so a dependency of that type resolved during the call gets the
 * given value instead of a registration. The one-, two- and three-argument factories also offer a
 * named overload that resolves a named registration of T; the four- and five-argument factories do
 * not. Because resolution goes through the container, the registration's lifetime decides whether
 * a call returns a new or a shared T.
 */
using TordaLor.Scaffolding;
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism
{
    internal sealed class UnityFactoryOneArg<T, TArg1> : IFactory<T, TArg1>, INamedFactory<T, TArg1>
    {
        private readonly IUnityContainer container;
        
        public UnityFactoryOneArg(IUnityContainer container)
        {
            // A null container fails here at construction rather than at the first Create.
            Guard.ArgumentNotNull(container, nameof(container));

            this.container = container;
        }
        
        public T Create(TArg1 arg1)
        {
            // The override matches by type, so any dependency of type TArg1 resolved in this call
            // receives arg1.
            return container.Resolve<T>(new DependencyOverride<TArg1>(arg1));
        }

        public T Create(string name, TArg1 arg1)
        {
            // The name picks a named registration of T; the override works as in the unnamed
            // overload.
            return container.Resolve<T>(name, new DependencyOverride<TArg1>(arg1));
        }
    }

    internal sealed class UnityFactoryTwoArgs<T, TArg1, TArg2> : IFactory<T, TArg1, TArg2>, INamedFactory<T, TArg1, TArg2>
    {
        private readonly IUnityContainer container;

        public UnityFactoryTwoArgs(IUnityContainer container)
        {
            Guard.ArgumentNotNull(container, nameof(container));

            this.container = container;
        }


        public T Create(TArg1 arg1, TArg2 arg2)
        {
            // With distinct argument types, each override matches only its own type, so their
            // order does not matter.
            return container.Resolve<T>(new DependencyOverride<TArg1>(arg1), new DependencyOverride<TArg2>(arg2));
        }

        public T Create(string name, TArg1 arg1, TArg2 arg2)
        {
            return container.Resolve<T>(name, new DependencyOverride<TArg1>(arg1), new DependencyOverride<TArg2>(arg2));
        }
    }

    internal sealed class UnityFactoryThreeArgs<T, TArg1, TArg2, TArg3> : IFactory<T, TArg1, TArg2, TArg3>, INamedFactory<T, TArg1, TArg2, TArg3>
    {
        private readonly IUnityContainer container;

        public UnityFactoryThreeArgs(IUnityContainer container)
        {
            Guard.ArgumentNotNull(container, nameof(container));

            this.container = container;
        }

        public T Create(TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            return container.Resolve<T>(new DependencyOverride<TArg1>(arg1), new DependencyOverride<TArg2>(arg2), new DependencyOverride<TArg3>(arg3));
        }

        public T Create(string name, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            return container.Resolve<T>(name, new DependencyOverride<TArg1>(arg1), new DependencyOverride<TArg2>(arg2), new DependencyOverride<TArg3>(arg3));
        }
    }

    /// <summary>
    /// Has only an unnamed Create; there is no INamedFactory for four arguments.
    /// </summary>
    internal sealed class UnityFactoryFourArgs<T, TArg1, TArg2, TArg3, TArg4> : IFactory<T, TArg1, TArg2, TArg3, TArg4>
    {
        private readonly IUnityContainer container;

        public UnityFactoryFourArgs(IUnityContainer container)
        {
            Guard.ArgumentNotNull(container, nameof(container));

            this.container = container;
        }

        public T Create(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4)
        {
            return container.Resolve<T>(new DependencyOverride<TArg1>(arg1), new DependencyOverride<TArg2>(arg2), new DependencyOverride<TArg3>(arg3), new DependencyOverride<TArg4>(arg4));
        }
    }

    internal sealed class UnityFactoryFiveArgs<T, TArg1, TArg2, TArg3, TArg4, TArg5> : IFactory<T, TArg1, TArg2, TArg3, TArg4, TArg5>
    {
        private readonly IUnityContainer container;

        public UnityFactoryFiveArgs(IUnityContainer container)
        {
            Guard.ArgumentNotNull(container, nameof(container));

            this.container = container;
        }

        public T Create(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5)
        {
            // Five type-matched overrides, one per argument, in the same pattern as the smaller
            // factories.
            return container.Resolve<T>(new DependencyOverride<TArg1>(arg1), new DependencyOverride<TArg2>(arg2), new DependencyOverride<TArg3>(arg3), new DependencyOverride<TArg4>(arg4),
                new DependencyOverride<TArg5>(arg5));
        }
    }
}
