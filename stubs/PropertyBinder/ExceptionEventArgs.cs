// Stand-in for PropertyBinder (not served): how a failing binding is reported.
using System;

namespace PropertyBinder;

public sealed class ExceptionEventArgs : EventArgs
{
    public ExceptionEventArgs(Exception exception)
    {
        Exception = exception;
    }

    public Exception Exception { get; }
}

public static class Binder
{
    /// <summary>
    /// Raised, with the bound object as sender, when evaluating or assigning a binding throws. With
    /// no handler the exception is thrown to the code that changed the property.
    /// </summary>
    public static event EventHandler<ExceptionEventArgs> ExceptionOccurred;

    internal static void Report(object context, Exception exception)
    {
        var handler = ExceptionOccurred;
        if (handler == null)
        {
            throw new InvalidOperationException($"Binding of {context} failed", exception);
        }

        handler(context, new ExceptionEventArgs(exception));
    }
}
