/*
 * Generic factories that build a T through a Unity container, passing four or five caller-supplied
 * arguments as dependency overrides matched by argument type.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Unity;

namespace TordaLor.Prism
{
    internal sealed class UnityFactory4<T, TArg1, TArg2, TArg3, TArg4> : IFactory<T, TArg1, TArg2, TArg3, TArg4>
    {
        private readonly Unity.IUnityContainer container;

        public UnityFactory4(Unity.IUnityContainer container)
        {
            Guard.ArgumentNotNull(container, nameof(container));
            this.container = container;
        }

        public T Create(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4)
        {
            // Each override is matched by type alone, so any dependency of type TArg1 in the graph
            // built for T receives arg1, not only T's constructor. Arguments sharing a type cannot
            // be told apart.
            return container.Resolve<T>(new Unity.Resolution.DependencyOverride<TArg1>(arg1),
                new Unity.Resolution.DependencyOverride<TArg2>(arg2),
                new Unity.Resolution.DependencyOverride<TArg3>(arg3),
                new Unity.Resolution.DependencyOverride<TArg4>(arg4));
        }
    }

    internal sealed class UnityFactory5<T, TArg1, TArg2, TArg3, TArg4, TArg5> : IFactory<T, TArg1, TArg2, TArg3, TArg4, TArg5>
    {
        private readonly Unity.IUnityContainer container;

        public UnityFactory5(Unity.IUnityContainer container)
        {
            Guard.ArgumentNotNull(container, nameof(container));
            this.container = container;
        }

        public T Create(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5)
        {
            // Same resolution as the four-argument factory, with a fifth override added in
            // declaration order.
            return container.Resolve<T>(new Unity.Resolution.DependencyOverride<TArg1>(arg1),
                new Unity.Resolution.DependencyOverride<TArg2>(arg2),
                new Unity.Resolution.DependencyOverride<TArg3>(arg3),
                new Unity.Resolution.DependencyOverride<TArg4>(arg4),
                new Unity.Resolution.DependencyOverride<TArg5>(arg5));
        }
    }
}
