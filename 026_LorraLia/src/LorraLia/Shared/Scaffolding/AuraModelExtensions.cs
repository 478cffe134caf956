/*
 * Fluent helpers that give ICanSetContext objects their context and return the target, so the
 * calls can be chained. A context can be set once by plain assignment, or bound one way to a
 * property of a reactive source so the target follows that source.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Linq;
using DynamicData.Binding;
using LorraLia.Shared.Extensions;
using LorraLia.Shared.Model;
using LorraLia.Shared.Overlays.Interactive.Services;
using LorraLia.Shared.Overlays.Renderer;
using LorraLia.Shared.Scripting.Globals;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Scaffolding;

public static class AuraModelExtensions
{
    /// <summary>
    /// Uses the binding overload rather than copying the value, so the target keeps following the
    /// source's Context when it changes later.
    /// </summary>
    public static TTarget InheritContext<TTarget, TSource>(this TTarget target, TSource source)
        where TTarget : ICanSetContext
        where TSource : ICanSetContext, IDisposableReactiveObject
    {
        AuraModelExtensions.WithContext(target, source, x => x.Context);
        return target;
    }

    public static TTarget WithContext<TTarget, TContext>(this TTarget target, TContext context)
        where TTarget : ICanSetContext
        where TContext : IAuraContext
    {
        // One-time assignment: a later change to the context somewhere else does not reach the
        // target.
        target.Context = context;
        return target;
    }
    
    public static TTarget WithContext<TTarget, TSrc, TContext>(this TTarget target, TSrc source, Expression<Func<TSrc, TContext>> sourceExpr)
        where TTarget : ICanSetContext
        where TSrc : IDisposableReactiveObject
        where TContext : IEyeContext
    {
        // Binds the value selected by sourceExpr on the source to the target's Context, one way
        // only, from source to target.
        Bind.OneWayBindMany(source, target, sourceExpr, x => x.Context!);
        return target;
    }
    
    public static void WaitForIsActive(this IAura aura, bool expectedIsActive, TimeSpan timeout) { }
    public static void WaitForActivation(this IAura aura, TimeSpan timeout) { }

    public static void WaitForDeactivation(this IAura aura, TimeSpan timeout) { }
    public static bool TryWaitForIsActive(this IAura aura, bool expectedIsActive, TimeSpan timeout) => false;
    
    public static bool TryWaitForActivation(this IAura aura, TimeSpan timeout) => false;
    public static bool TryWaitForDeactivation(this IAura aura, TimeSpan timeout) => false;
}
