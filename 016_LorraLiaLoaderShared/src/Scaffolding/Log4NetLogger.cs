/*
 * Adapts Microsoft.Extensions.Logging's ILogger onto a log4net ILog for one category. The
 * constructor binds to the first log4net repository listed. Log formats the message and maps each
 * LogLevel onto a log4net call, IsEnabled maps levels onto log4net's enabled flags, and scopes
 * carry nothing.
 */
using System;
using System.Linq;
using log4net;
using Microsoft.Extensions.Logging;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public sealed class Log4NetLogger : ILogger
    {
        private readonly ILog log4NetLogger;
        
        public Log4NetLogger(string categoryName)
        {
            // Takes whichever repository GetAllRepositories lists first. If there is none, a null
            // repository name is passed on.
            var defaultRepo = log4net.LogManager.GetAllRepositories().FirstOrDefault();
            log4NetLogger = LogManager.GetLogger(defaultRepo?.Name, categoryName);
        }
        
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            // A null formatter logs an empty message, with the exception still attached.
            var message = formatter != null ? formatter(state, exception) : "";
            switch (logLevel)
            {
                // Trace and None are written at log4net's Debug level.
                case LogLevel.Trace:
                case LogLevel.Debug:
                case LogLevel.None:
                    log4NetLogger.Debug(message, exception);
                    break;
                case LogLevel.Information:
                    log4NetLogger.Info(message, exception);
                    break;
                case LogLevel.Warning:
                    log4NetLogger.Warn(message, exception);
                    break;
                case LogLevel.Error:
                // Critical is written through Error, not Fatal.
                case LogLevel.Critical:
                    log4NetLogger.Error(message, exception);
                    break;
                default:
                    // Any integer cast to LogLevel outside the defined members throws here.
                    throw new ArgumentOutOfRangeException(nameof(logLevel), logLevel, null);
            }
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            switch (logLevel)
            {
                // Trace shares Debug's flag, while Critical reports log4net's Fatal flag.
                case LogLevel.Trace:
                    return log4NetLogger.IsDebugEnabled;
                case LogLevel.Debug:
                    return log4NetLogger.IsDebugEnabled;
                case LogLevel.Information:
                    return log4NetLogger.IsInfoEnabled;
                case LogLevel.Warning:
                    return log4NetLogger.IsWarnEnabled;
                case LogLevel.Error:
                    return log4NetLogger.IsErrorEnabled;
                case LogLevel.Critical:
                    return log4NetLogger.IsFatalEnabled;
                default:
                    // None and any undefined value report disabled.
                    return false;
            }
        }
        
        public IDisposable BeginScope<TState>(TState state)
        {
            // Returning null is allowed in a using block, since C# skips Dispose on null.
            return null;
        }
    }
}
