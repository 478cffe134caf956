using TordaLor.Scaffolding;

namespace TordaLor.Logging;

/// <summary>
/// Logger that needs no arguments: writes under its own type name, for code that has no logger at hand.
/// </summary>
public sealed class FluentLogger : IFluentLog
{
    private readonly IFluentLog log = typeof(FluentLogger).PrepareLogger();

    public string Name => log.Name;
    public FluentLogLevel MinLevel => log.MinLevel;
    public bool IsTraceEnabled => log.IsTraceEnabled;
    public bool IsDebugEnabled => log.IsDebugEnabled;
    public bool IsInfoEnabled => log.IsInfoEnabled;
    public bool IsWarnEnabled => log.IsWarnEnabled;
    public bool IsErrorEnabled => log.IsErrorEnabled;
    public bool IsFatalEnabled => log.IsFatalEnabled;

    public bool IsEnabled(FluentLogLevel level) => log.IsEnabled(level);
    public void Write(FluentLogLevel level, Func<string> messageSupplier, Exception exception = null) => log.Write(level, messageSupplier, exception);
    public void Trace(string message) => log.Trace(message);
    public void Trace(Func<string> messageSupplier) => log.Trace(messageSupplier);
    public void Verbose(string message) => log.Verbose(message);
    public void Verbose(Func<string> messageSupplier) => log.Verbose(messageSupplier);
    public void Debug(string message) => log.Debug(message);
    public void Debug(Func<string> messageSupplier) => log.Debug(messageSupplier);
    public void Debug(string message, Exception exception) => log.Debug(message, exception);
    public void Debug(Func<string> messageSupplier, Exception exception) => log.Debug(messageSupplier, exception);
    public void Info(string message) => log.Info(message);
    public void Info(Func<string> messageSupplier) => log.Info(messageSupplier);
    public void Info(string message, Exception exception) => log.Info(message, exception);
    public void Info(Func<string> messageSupplier, Exception exception) => log.Info(messageSupplier, exception);
    public void Warn(string message) => log.Warn(message);
    public void Warn(Func<string> messageSupplier) => log.Warn(messageSupplier);
    public void Warn(string message, Exception exception) => log.Warn(message, exception);
    public void Warn(Func<string> messageSupplier, Exception exception) => log.Warn(messageSupplier, exception);
    public void Error(string message) => log.Error(message);
    public void Error(Func<string> messageSupplier) => log.Error(messageSupplier);
    public void Error(string message, Exception exception) => log.Error(message, exception);
    public void Error(Func<string> messageSupplier, Exception exception) => log.Error(messageSupplier, exception);
    public void Fatal(string message, Exception exception = null) => log.Fatal(message, exception);
    public void HandleException(Exception exception) => log.HandleException(exception);
    public void HandleUiException(Exception exception) => log.HandleUiException(exception);
    public void HandleUnexpectedError(Exception exception) => log.HandleUnexpectedError(exception);
    public IDisposable Indent(string message) => log.Indent(message);
    public void AddSuffix(string suffix) => log.AddSuffix(suffix);
    public void AddSuffix(Func<string> suffixSupplier) => log.AddSuffix(suffixSupplier);
    public void AddPrefix(string prefix) => log.AddPrefix(prefix);
    public void AddPrefix(Func<string> prefixSupplier) => log.AddPrefix(prefixSupplier);
    public IFluentLog WithSuffix(string suffix) => log.WithSuffix(suffix);
    public IFluentLog WithSuffix(Func<string> suffixSupplier) => log.WithSuffix(suffixSupplier);
    public IFluentLog WithPrefix(string prefix) => log.WithPrefix(prefix);
    public IFluentLog WithPrefix(Func<string> prefixSupplier) => log.WithPrefix(prefixSupplier);
    public IFluentLog WithMaxLineLength(int maxLineLength) => log.WithMaxLineLength(maxLineLength);
    public IFluentLog WithMinLevel(FluentLogLevel minLevel) => log.WithMinLevel(minLevel);
}
