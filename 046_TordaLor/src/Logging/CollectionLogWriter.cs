using System;
using DynamicData;

namespace TordaLor.Logging;

public static class CollectionLogWriterExtensions
{
    /// <summary>
    /// A child log that writes through the parent and also adds each line (with the message of an
    /// exception, if any) to the list, e.g. to show a compilation log to the user.
    /// </summary>
    public static IFluentLog CreateChildCollectionLogWriter(this IFluentLog log, ISourceList<string> lines)
    {
        return new CollectionLogWriter(log, lines);
    }

    private sealed class CollectionLogWriter : IFluentLog
    {
        private readonly IFluentLog parent;
        private readonly ISourceList<string> lines;

        public CollectionLogWriter(IFluentLog parent, ISourceList<string> lines)
        {
            this.parent = parent;
            this.lines = lines;
        }

        public string Name => parent.Name;
        public FluentLogLevel MinLevel => parent.MinLevel;
        public bool IsTraceEnabled => parent.IsTraceEnabled;
        public bool IsDebugEnabled => parent.IsDebugEnabled;
        public bool IsInfoEnabled => parent.IsInfoEnabled;
        public bool IsWarnEnabled => parent.IsWarnEnabled;
        public bool IsErrorEnabled => parent.IsErrorEnabled;
        public bool IsFatalEnabled => parent.IsFatalEnabled;

        public bool IsEnabled(FluentLogLevel level) => parent.IsEnabled(level);

        public void Write(FluentLogLevel level, Func<string> messageSupplier, Exception exception = null)
        {
            var message = messageSupplier();
            lines.Add(exception == null ? message : $"{message}: {exception.Message}");
            parent.Write(level, () => message, exception);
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
            lines.Add(message);
            return parent.Indent(message);
        }

        public void AddSuffix(string suffix) => parent.AddSuffix(suffix);
        public void AddSuffix(Func<string> suffixSupplier) => parent.AddSuffix(suffixSupplier);
        public void AddPrefix(string prefix) => parent.AddPrefix(prefix);
        public void AddPrefix(Func<string> prefixSupplier) => parent.AddPrefix(prefixSupplier);
        public IFluentLog WithSuffix(string suffix) => new CollectionLogWriter(parent.WithSuffix(suffix), lines);
        public IFluentLog WithSuffix(Func<string> suffixSupplier) => new CollectionLogWriter(parent.WithSuffix(suffixSupplier), lines);
        public IFluentLog WithPrefix(string prefix) => new CollectionLogWriter(parent.WithPrefix(prefix), lines);
        public IFluentLog WithPrefix(Func<string> prefixSupplier) => new CollectionLogWriter(parent.WithPrefix(prefixSupplier), lines);
        public IFluentLog WithMaxLineLength(int maxLineLength) => new CollectionLogWriter(parent.WithMaxLineLength(maxLineLength), lines);
        public IFluentLog WithMinLevel(FluentLogLevel minLevel) => new CollectionLogWriter(parent.WithMinLevel(minLevel), lines);
    }
}
