/*
 * Castle DynamicProxy interceptor that passes every intercepted call through unchanged and exposes
 * the log it was given.
 */
using System.Reactive.Concurrency;
using Castle.DynamicProxy;
using TordaLor.Logging;

namespace LorraLia.Controls.Overlay.Models;

internal sealed class PassThroughInterceptor : IInterceptor
{
    private readonly IScheduler scheduler;
    private readonly IFluentLog log;

    public PassThroughInterceptor(IFluentLog log, IScheduler scheduler)
    {
        this.log = log;
        this.scheduler = scheduler;
    }

    public IFluentLog Log => log;

    public void Intercept(IInvocation invocation)
    {
        // Hands the call to the next interceptor or the target; without this the proxied method
        // would not run.
        invocation.Proceed();
    }
}
