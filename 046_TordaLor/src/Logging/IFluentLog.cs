using System;

namespace TordaLor.Logging;

/// <summary>
/// Logger handed to every class; messages can be given as text or as a factory that is only
/// invoked when the level is enabled. Prefixes and suffixes decorate every line written through it.
/// </summary>
public interface IFluentLog
{
    string Name { get; }

    /// <summary>
    /// Lowest level that is written; lines below it are dropped.
    /// </summary>
    FluentLogLevel MinLevel { get; }

    bool IsTraceEnabled { get; }

    bool IsDebugEnabled { get; }

    bool IsInfoEnabled { get; }

    bool IsWarnEnabled { get; }

    bool IsErrorEnabled { get; }

    bool IsFatalEnabled { get; }

    bool IsEnabled(FluentLogLevel level);

    void Write(FluentLogLevel level, Func<string> messageSupplier, Exception exception = null);

    void Trace(string message);

    void Trace(Func<string> messageSupplier);

    void Verbose(string message);

    void Verbose(Func<string> messageSupplier);

    void Debug(string message);

    void Debug(Func<string> messageSupplier);

    void Debug(string message, Exception exception);

    void Debug(Func<string> messageSupplier, Exception exception);

    void Info(string message);

    void Info(Func<string> messageSupplier);

    void Info(string message, Exception exception);

    void Info(Func<string> messageSupplier, Exception exception);

    void Warn(string message);

    void Warn(Func<string> messageSupplier);

    void Warn(string message, Exception exception);

    void Warn(Func<string> messageSupplier, Exception exception);

    void Error(string message);

    void Error(Func<string> messageSupplier);

    void Error(string message, Exception exception);

    void Error(Func<string> messageSupplier, Exception exception);

    void Fatal(string message, Exception exception = null);

    /// <summary>
    /// Logs an exception that was caught and not rethrown.
    /// </summary>
    void HandleException(Exception exception);

    /// <summary>
    /// Logs an exception raised by UI code (bindings, handlers), which must not bring the process down.
    /// </summary>
    void HandleUiException(Exception exception);

    /// <summary>
    /// Logs an exception that was never expected to happen at that point.
    /// </summary>
    void HandleUnexpectedError(Exception exception);

    /// <summary>
    /// Writes a line and indents every following line of this logger until the result is disposed.
    /// </summary>
    IDisposable Indent(string message);

    /// <summary>
    /// Appends a suffix to every following line of this logger (changes this instance).
    /// </summary>
    void AddSuffix(string suffix);

    void AddSuffix(Func<string> suffixSupplier);

    void AddPrefix(string prefix);

    void AddPrefix(Func<string> prefixSupplier);

    /// <summary>
    /// Returns a child logger that adds a suffix to every line; this instance is left unchanged.
    /// </summary>
    IFluentLog WithSuffix(string suffix);

    IFluentLog WithSuffix(Func<string> suffixSupplier);

    IFluentLog WithPrefix(string prefix);

    IFluentLog WithPrefix(Func<string> prefixSupplier);

    /// <summary>
    /// Returns a child logger whose lines are cut to the given length.
    /// </summary>
    IFluentLog WithMaxLineLength(int maxLineLength);

    IFluentLog WithMinLevel(FluentLogLevel minLevel);
}
