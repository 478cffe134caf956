using System;
using Unity.Builder;
using Unity.Extension;
using Unity.Lifetime;
using Unity.Strategies;

namespace LorraLia.Scripting.DependencyInjection;

/// <summary>
/// Unity extension of a script container: every disposable object the container builds for the script
/// (the sandbox, the scripting APIs it resolves, their dependencies) is disposed together with that container.
/// Singletons and registered instances come from their lifetime managers and are not built here, so they are
/// left alone. The strategy chain is the root container's, so the strategy also sees what other containers build:
/// only a build whose lifetime is this container's is tracked.
/// </summary>
public sealed class AuraScriptTrackingExtension : UnityContainerExtension
{
    protected override void Initialize()
    {
        Context.Strategies.Add(new TrackingStrategy(Context.Lifetime), UnityBuildStage.PostInitialization);
    }

    private sealed class TrackingStrategy : BuilderStrategy
    {
        private readonly ILifetimeContainer lifetime;

        public TrackingStrategy(ILifetimeContainer lifetime)
        {
            this.lifetime = lifetime;
        }

        public override void PostBuildUp(ref BuilderContext context)
        {
            if (ReferenceEquals(context.Lifetime, lifetime) && context.Existing is IDisposable disposable && !lifetime.Contains(disposable))
            {
                lifetime.Add(disposable);
            }
        }
    }
}
