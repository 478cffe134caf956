using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Text;
using System.Threading;
using log4net;

namespace TordaLor.Logging;

/// <summary>
/// IFluentLog written to a log4net logger. Child loggers (WithSuffix, WithPrefix, ...) share the
/// underlying logger and copy the decorations of their parent at the time they are made.
/// </summary>
public sealed class FluentLog : IFluentLog
{
    private readonly ILog logger;
    private readonly List<Func<string>> prefixes;
    private readonly List<Func<string>> suffixes;
    private readonly int maxLineLength;
    private int indentation;

    public FluentLog(ILog logger, FluentLogLevel minLevel = FluentLogLevel.Trace)
        : this(logger, minLevel, int.MaxValue, new List<Func<string>>(), new List<Func<string>>())
    {
    }

    private FluentLog(ILog logger, FluentLogLevel minLevel, int maxLineLength, List<Func<string>> prefixes, List<Func<string>> suffixes)
    {
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        this.maxLineLength = maxLineLength;
        this.prefixes = prefixes;
        this.suffixes = suffixes;
        MinLevel = minLevel;
    }

    public string Name => logger.Logger.Name;

    public FluentLogLevel MinLevel { get; }

    public bool IsTraceEnabled => IsEnabled(FluentLogLevel.Trace);

    public bool IsDebugEnabled => IsEnabled(FluentLogLevel.Debug);

    public bool IsInfoEnabled => IsEnabled(FluentLogLevel.Info);

    public bool IsWarnEnabled => IsEnabled(FluentLogLevel.Warn);

    public bool IsErrorEnabled => IsEnabled(FluentLogLevel.Error);

    public bool IsFatalEnabled => IsEnabled(FluentLogLevel.Fatal);

    public bool IsEnabled(FluentLogLevel level)
    {
        if (level < MinLevel)
        {
            return false;
        }

        return level switch
        {
            FluentLogLevel.Trace or FluentLogLevel.Debug => logger.IsDebugEnabled,
            FluentLogLevel.Info => logger.IsInfoEnabled,
            FluentLogLevel.Warn => logger.IsWarnEnabled,
            FluentLogLevel.Error => logger.IsErrorEnabled,
            _ => logger.IsFatalEnabled
        };
    }

    public void Write(FluentLogLevel level, Func<string> messageSupplier, Exception exception = null)
    {
        if (!IsEnabled(level))
        {
            return;
        }

        var message = FormatMessage(messageSupplier);
        switch (level)
        {
            case FluentLogLevel.Trace:
            case FluentLogLevel.Debug:
                logger.Debug(message, exception);
                break;
            case FluentLogLevel.Info:
                logger.Info(message, exception);
                break;
            case FluentLogLevel.Warn:
                logger.Warn(message, exception);
                break;
            case FluentLogLevel.Error:
                logger.Error(message, exception);
                break;
            default:
                logger.Fatal(message, exception);
                break;
        }
    }

    public void Trace(string message) => Write(FluentLogLevel.Trace, () => message);

    public void Trace(Func<string> messageSupplier) => Write(FluentLogLevel.Trace, messageSupplier);

    public void Verbose(string message) => Write(FluentLogLevel.Trace, () => message);

    public void Verbose(Func<string> messageSupplier) => Write(FluentLogLevel.Trace, messageSupplier);

    public void Debug(string message) => Write(FluentLogLevel.Debug, () => message);

    public void Debug(Func<string> messageSupplier) => Write(FluentLogLevel.Debug, messageSupplier);

    public void Debug(string message, Exception exception) => Write(FluentLogLevel.Debug, () => message, exception);

    public void Debug(Func<string> messageSupplier, Exception exception) => Write(FluentLogLevel.Debug, messageSupplier, exception);

    public void Info(string message) => Write(FluentLogLevel.Info, () => message);

    public void Info(Func<string> messageSupplier) => Write(FluentLogLevel.Info, messageSupplier);

    public void Info(string message, Exception exception) => Write(FluentLogLevel.Info, () => message, exception);

    public void Info(Func<string> messageSupplier, Exception exception) => Write(FluentLogLevel.Info, messageSupplier, exception);

    public void Warn(string message) => Write(FluentLogLevel.Warn, () => message);

    public void Warn(Func<string> messageSupplier) => Write(FluentLogLevel.Warn, messageSupplier);

    public void Warn(string message, Exception exception) => Write(FluentLogLevel.Warn, () => message, exception);

    public void Warn(Func<string> messageSupplier, Exception exception) => Write(FluentLogLevel.Warn, messageSupplier, exception);

    public void Error(string message) => Write(FluentLogLevel.Error, () => message);

    public void Error(Func<string> messageSupplier) => Write(FluentLogLevel.Error, messageSupplier);

    public void Error(string message, Exception exception) => Write(FluentLogLevel.Error, () => message, exception);

    public void Error(Func<string> messageSupplier, Exception exception) => Write(FluentLogLevel.Error, messageSupplier, exception);

    public void Fatal(string message, Exception exception = null) => Write(FluentLogLevel.Fatal, () => message, exception);

    public void HandleException(Exception exception) => Write(FluentLogLevel.Error, () => $"Exception occurred: {exception?.Message}", exception);

    public void HandleUiException(Exception exception) => Write(FluentLogLevel.Error, () => $"UI exception occurred: {exception?.Message}", exception);

    public void HandleUnexpectedError(Exception exception) => Write(FluentLogLevel.Error, () => $"Unexpected error: {exception?.Message}", exception);

    public IDisposable Indent(string message)
    {
        Debug(message);
        Interlocked.Increment(ref indentation);
        return Disposable.Create(() => Interlocked.Decrement(ref indentation));
    }

    public void AddSuffix(string suffix) => AddSuffix(() => suffix);

    public void AddSuffix(Func<string> suffixSupplier)
    {
        lock (suffixes)
        {
            suffixes.Add(suffixSupplier);
        }
    }

    public void AddPrefix(string prefix) => AddPrefix(() => prefix);

    public void AddPrefix(Func<string> prefixSupplier)
    {
        lock (prefixes)
        {
            prefixes.Add(prefixSupplier);
        }
    }

    public IFluentLog WithSuffix(string suffix) => WithSuffix(() => suffix);

    public IFluentLog WithSuffix(Func<string> suffixSupplier)
    {
        var child = Clone(MinLevel, maxLineLength);
        child.AddSuffix(suffixSupplier);
        return child;
    }

    public IFluentLog WithPrefix(string prefix) => WithPrefix(() => prefix);

    public IFluentLog WithPrefix(Func<string> prefixSupplier)
    {
        var child = Clone(MinLevel, maxLineLength);
        child.AddPrefix(prefixSupplier);
        return child;
    }

    public IFluentLog WithMaxLineLength(int maxLineLength) => Clone(MinLevel, maxLineLength);

    public IFluentLog WithMinLevel(FluentLogLevel minLevel) => Clone(minLevel, maxLineLength);

    public override string ToString() => $"FluentLog({Name})";

    private FluentLog Clone(FluentLogLevel minLevel, int lineLength)
    {
        List<Func<string>> prefixCopy;
        List<Func<string>> suffixCopy;
        lock (prefixes)
        {
            prefixCopy = prefixes.ToList();
        }

        lock (suffixes)
        {
            suffixCopy = suffixes.ToList();
        }

        return new FluentLog(logger, minLevel, lineLength, prefixCopy, suffixCopy)
        {
            indentation = indentation
        };
    }

    private string FormatMessage(Func<string> messageSupplier)
    {
        var builder = new StringBuilder();
        Func<string>[] prefixList;
        Func<string>[] suffixList;
        lock (prefixes)
        {
            prefixList = prefixes.ToArray();
        }

        lock (suffixes)
        {
            suffixList = suffixes.ToArray();
        }

        foreach (var prefix in prefixList)
        {
            builder.Append('[').Append(prefix()).Append("] ");
        }

        builder.Append(' ', Math.Max(0, indentation) * 2);
        builder.Append(messageSupplier == null ? string.Empty : messageSupplier());

        foreach (var suffix in suffixList)
        {
            builder.Append(" [").Append(suffix()).Append(']');
        }

        if (builder.Length > maxLineLength)
        {
            builder.Length = Math.Max(0, maxLineLength);
        }

        return builder.ToString();
    }
}
