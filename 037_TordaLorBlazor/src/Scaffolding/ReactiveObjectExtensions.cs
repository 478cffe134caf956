/*
 * Extension methods that turn changes to an object's properties into a stream of strings, each
 * made from the object's ToString and the current watched values. The one- and two-selector forms
 * build on WhenAnyValue, and the multi-selector forms combine several single-selector streams.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Linq;
using DynamicData;
using ReactiveUI;

namespace TordaLor.Blazor.Scaffolding;

public static class ReactiveObjectExtensions
{
    /// <summary>
    /// WhenAnyValue fires when the list property itself is replaced, and Switch then moves to that
    /// list's Connect stream, dropping the old one. Each change set emits "{context}_{list
    /// type}_{count}", for example "Vm_…_3" for three items.
    /// </summary>
    public static IObservable<string> Listen<TContext, TItem>(this TContext context, Expression<Func<TContext, IObservableList<TItem>>> selector)
        where TContext : class
    {
        var accessor = selector.Compile();
        // The list is read again through accessor on each call, so the count reflects the list at
        // the moment of emission.
        Expression<Func<TContext, string>> selector2 = e => $"{e}_{accessor(e).GetType().FullName}_{accessor(e).Count}";
        return context.WhenAnyValue(selector)
            .Select(e => accessor(context))
            .Select(list => list.Connect())
            .Switch()
            .Select(x => selector2.Compile().Invoke(context));
    }

    public static IObservable<string> Listen<TContext, TOut>(this TContext context, Expression<Func<TContext, TOut>> selector)
        where TContext : class
    {
        var accessor = selector.Compile();
        // The emitted value from WhenAnyValue is ignored; the text reads the property afresh
        // through accessor, giving "{context}_{value}".
        Expression<Func<TContext, string>> selector2 = e => $"{e}_{accessor(e)}";
        return context.WhenAnyValue(selector)
            .Select(_ => selector2.Compile())
            .Select(x => x(context));
    }
    public static IObservable<string> Listen<TContext, TOut1, TOut2>(this TContext context, Expression<Func<TContext, TOut1>> selector1, Expression<Func<TContext, TOut2>> selector2) where TContext : class
    {
        // CombineLatest waits until both streams have emitted, so "Vm_1" and "Vm_x" give
        // "Vm_1_Vm_x", with the context text repeated.
        return context.Listen(selector1).CombineLatest(context.Listen(selector2))
            .Select(x => $"{x.First}_{x.Second}");
    }

    public static IObservable<string> Listen<TContext, TOut1, TOut2, TOut3>(this TContext context, Expression<Func<TContext, TOut1>> selector1, Expression<Func<TContext, TOut2>> selector2, Expression<Func<TContext, TOut3>> selector3) where TContext : class
    {
        var d = context.Listen(selector1);
        var v = context.Listen(selector2);
        // Streams are paired into tuples step by step, and each step emits only after all of its
        // inputs have a value.
        return d.CombineLatest(v, (l, r) => (l, r))
            .CombineLatest(context.Listen(selector3), (x, tr) => (x.l, x.r, third: tr))
            .Select(x => $"{x.l}_{x.r}_{x.third}");
    }

    public static IObservable<string> Listen<TContext, TOut1, TOut2, TOut3, TOut4>(this TContext context,
        Expression<Func<TContext, TOut1>> selector1,
        Expression<Func<TContext, TOut2>> selector2,
        Expression<Func<TContext, TOut3>> selector3,
        Expression<Func<TContext, TOut4>> selector4)
        where TContext : class
    {
        var v1 = context.Listen(selector1);
        var v2 = context.Listen(selector2);
        return v1.CombineLatest(v2, (l, r) => (first: l, second: r))
            .CombineLatest(context.Listen(selector3), (x, tr) => (x.first, x.second, third: tr))
            .CombineLatest(context.Listen(selector4), (x, tr) => (x.first, x.second, x.third, fourth: tr))
            .Select(x => $"{x.first}_{x.second}_{x.third}_{x.fourth}");
    }
}
