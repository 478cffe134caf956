/*
 * Factory that resolves T from a Unity container with three typed dependency overrides, using
 * either the default registration or a named one.
 */
using Unity;
using Unity.Resolution;

namespace TordaLor.Prism
{
    internal sealed class UnityFactory3<T, TArg1, TArg2, TArg3> : IFactory<T, TArg1, TArg2, TArg3>, INamedFactory<T, TArg1, TArg2, TArg3>
    {
        private readonly IUnityContainer container;

        public UnityFactory3(IUnityContainer container)
        {
            Guard.ArgumentNotNull(container, nameof(container));
            this.container = container;
        }

        public T Create(TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            return container.Resolve<T>(
                new DependencyOverride<TArg1>(arg1),
                new DependencyOverride<TArg2>(arg2),
                new DependencyOverride<TArg3>(arg3));
        }

        public T Create(string name, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            // The name selects which registration of T Unity resolves; the overrides apply exactly
            // as in the unnamed overload.
            return container.Resolve<T>(name,
                new DependencyOverride<TArg1>(arg1),
                new DependencyOverride<TArg2>(arg2),
                new DependencyOverride<TArg3>(arg3));
        }
    }
}
