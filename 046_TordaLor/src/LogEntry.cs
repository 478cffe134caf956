/*
 * Holds a log level, a message and an exception as one immutable, generically typed value. Equals
 * and GetHashCode both use the three fields in the same order, so equal entries hash alike.
 * ToString fills a resource format string, fetched by key, with the fields' text.
 */
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class LogEntry<TLogLevel, TMessage, TException>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TLogLevel logLevel;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TMessage message;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TException exception;
    public TLogLevel LogLevel
    {
        get
        {
            return logLevel;
        }
    }

    public TMessage Message
    {
        get
        {
            return message;
        }
    }

    public TException Exception
    {
        get
        {
            return exception;
        }
    }

    [DebuggerHidden]
    public LogEntry(TLogLevel logLevel, TMessage message, TException exception)
    {
        this.logLevel = logLevel;
        this.message = message;
        this.exception = exception;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        LogEntry<TLogLevel, TMessage, TException> other = obj as LogEntry<TLogLevel, TMessage, TException>;
        if (this == other)
        {
            return true;
        }
        // The level and the message must match before the exception is compared. Two entries that
        // both have a null exception count as equal on that field.
        if (other != null && EqualityComparer<TLogLevel>.Default.Equals(logLevel, other.logLevel) && EqualityComparer<TMessage>.Default.Equals(message, other.message))
        {
            return EqualityComparer<TException>.Default.Equals(exception, other.exception);
        }
        return false;
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // The hash is folded as ((seed*M + hLevel)*M + hMessage)*M + hException, so the order of
        // the fields matters.
        return ((unchecked(-2129877952 * -1521134295) + EqualityComparer<TLogLevel>.Default.GetHashCode(logLevel)) * -1521134295 + EqualityComparer<TMessage>.Default.GetHashCode(message)) * -1521134295 + EqualityComparer<TException>.Default.GetHashCode(exception);
    }

    [DebuggerHidden]
    public override string ToString()
    {
        string result = ResourceStrings.GetString(28824);
        object[] args = new object[3]
        {
            logLevel != null ? logLevel.ToString() : null,
            message != null ? message.ToString() : null,
            exception != null ? exception.ToString() : null
        };
        return string.Format(null, result, args);
    }
}
