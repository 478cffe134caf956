/*
 * Castle DynamicProxy interceptor that stores a log and a UI scheduler, exposes the log, and lets
 * each intercepted call run unchanged.
 */
using System.Reactive.Concurrency;
using Castle.DynamicProxy;
using TordaLor.Logging;

namespace LorraLia.Controls.Overlay.Models;

internal sealed class LoggingInterceptor : IInterceptor
{
    private readonly IScheduler uiScheduler;
    private readonly IFluentLog log;

    public LoggingInterceptor(IFluentLog log, IScheduler uiScheduler)
    {
        this.log = log;
        this.uiScheduler = uiScheduler;
    }

    public IFluentLog Log => log;

    public void Intercept(IInvocation invocation)
    {
        // Proceed runs the next interceptor or the target; without it the call is skipped and its
        // return value stays unset.
        invocation.Proceed();
    }
}
