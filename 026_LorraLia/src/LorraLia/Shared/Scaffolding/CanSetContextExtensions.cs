/*
 * Fluent helpers that give a context-holding object its Context. They either assign it once
 * directly or keep binding it to a source's Context, or to a value selected from a source. Each
 * helper returns the target for chaining. Binding subscriptions are added to the target's Anchors,
 * so they end with it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using LorraLia.Shared.Model;
using ReactiveUI;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Scaffolding;

public static class CanSetContextExtensions
{
    public static TTarget InheritContext<TTarget, TSource>(this TTarget target, TSource source) where TTarget : ICanSetContext, IDisposableReactiveObject where TSource : ICanSetContext, IDisposableReactiveObject
    {
        // WhenAnyValue emits the current context at once, so the target is set immediately and not
        // only on later changes.
        source.WhenAnyValue(x => x.Context)
            .BindToStrict(target, x => x.Context)
            .AddTo(target.Anchors);
        return target;
    }
    
    public static TTarget WithContext<TTarget, TContext>(this TTarget target, [DisallowNull] TContext context)
        where TTarget : ICanSetContext
        where TContext : IAuraContext
    {
        target.Context = context;
        return target;
    }

    public static TTarget WithContext<TTarget, TSrc, TContext>(this TTarget target, TSrc source, Expression<Func<TSrc, TContext>> sourceExpr) 
        where TTarget : ICanSetContext, IDisposableReactiveObject
        where TSrc : IDisposableReactiveObject
        where TContext : IEyeContext
    {
        source.WhenAnyValue(sourceExpr)
            .BindToStrict(target, x => x.Context)
            .AddTo(target.Anchors);
        return target;
    }
}
