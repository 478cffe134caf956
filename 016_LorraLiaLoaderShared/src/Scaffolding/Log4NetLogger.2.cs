/*
 * Adapts Microsoft.Extensions.Logging calls onto a log4net logger taken from the first registered
 * log4net repository. The six logging levels are folded onto log4net's Debug, Info, Warn and Error
 * calls. Scopes are not tracked, and IeLogFactory creates one instance per category.
 */
using System;
using System.Linq;
using log4net;
using log4net.Repository;
using Microsoft.Extensions.Logging;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public sealed class Log4NetLogger : ILogger
    {
        private readonly ILog log;
        
        public Log4NetLogger(string itemName)
        {
            var repositories = log4net.LogManager.GetAllRepositories();
            var repository = repositories.FirstOrDefault();
            // Uses the first repository that GetAllRepositories returns; when there is none, the
            // repository name passed on is null.
            var repositoryName = repository != default ? repository.Name : default;

            log = log4net.LogManager.GetLogger(repositoryName, itemName);
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            // A null formatter gives an empty message, while the exception is still passed to
            // log4net.
            var message = formatter != default ? formatter(state, exception) : "";
            switch (logLevel)
            {
                // Trace and Debug both go to log4net Debug, and None is also written at Debug
                // here, although IsEnabled reports None as disabled.
                case LogLevel.Trace:
                case LogLevel.Debug:
                case LogLevel.None:
                    log.Debug(message, exception);
                    break;
                case LogLevel.Information:
                    log.Info(message, exception);
                    break;
                case LogLevel.Warning:
                    log.Warn(message, exception);
                    break;
                case LogLevel.Error:
                // Critical is written through Error, not Fatal.
                case LogLevel.Critical:
                    log.Error(message, exception);
                    break;
                default:
                    // Any value outside the named LogLevel members, such as a cast integer,
                    // throws.
                    throw new ArgumentOutOfRangeException(nameof(logLevel), logLevel, null);
            }
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            switch (logLevel)
            {
                // Trace shares the Debug switch. Critical checks the Fatal switch even though Log
                // writes Critical through Error.
                case LogLevel.Trace:
                    return log.IsDebugEnabled;
                case LogLevel.Debug:
                    return log.IsDebugEnabled;
                case LogLevel.Information:
                    return log.IsInfoEnabled;
                case LogLevel.Warning:
                    return log.IsWarnEnabled;
                case LogLevel.Error:
                    return log.IsErrorEnabled;
                case LogLevel.Critical:
                    return log.IsFatalEnabled;
                case LogLevel.None:
                default:
                    return false;
            }
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            // No scope is created, and a using statement accepts the null return.
            return null;
        }
    }
}
