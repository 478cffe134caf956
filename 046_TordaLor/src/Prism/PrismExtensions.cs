/*
 * Builds objects through a Unity container while supplying four or five caller values as typed
 * dependency overrides. Each Create call resolves a fresh T, and the container fills in its other
 * constructor dependencies.
 */
using TordaLor.Prism;
using TordaLor.Scaffolding;
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism
{
    internal sealed class UnityFactory4<T, TParam1, TParam2, TParam3, TParam4> : IFactory<T, TParam1, TParam2, TParam3, TParam4>
    {
        private readonly IUnityContainer container;

        public UnityFactory4(IUnityContainer container)
        {
            // A null container is rejected at construction rather than at the first Create call.
            Guard.ArgumentNotNull(container, nameof(container));
            this.container = container;
        }

        public T Create(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4)
        {
            // Each override matches a dependency by its type, not by parameter name or position,
            // so each argument goes to the dependency of its own type.
            return container.Resolve<T>(new DependencyOverride<TParam1>(param1), new DependencyOverride<TParam2>(param2),
                new DependencyOverride<TParam3>(param3), new DependencyOverride<TParam4>(param4));
        }
    }

    internal sealed class UnityFactory5<T, TParam1, TParam2, TParam3, TParam4, TParam5> : IFactory<T, TParam1, TParam2,
        TParam3, TParam4, TParam5>
    {
        private readonly IUnityContainer container;

        public UnityFactory5(IUnityContainer container)
        {
            Guard.ArgumentNotNull(container, nameof(container));
            this.container = container;
        }

        public T Create(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4, TParam5 param5)
        {
            // Works the same as the four-parameter factory, with a fifth override added.
            return container.Resolve<T>(new DependencyOverride<TParam1>(param1), new DependencyOverride<TParam2>(param2),
                new DependencyOverride<TParam3>(param3), new DependencyOverride<TParam4>(param4),
                new DependencyOverride<TParam5>(param5));
        }
    }
}
