/*
 * Adapts Microsoft.Extensions.Logging calls onto a log4net logger. The constructor binds to a
 * named logger in the first log4net repository found. Log maps each level to a log4net write
 * method, and IsEnabled maps each level to the matching log4net flag.
 */
using System;
using System.Linq;
using log4net;
using log4net.Repository;
using Microsoft.Extensions.Logging;

namespace LorraLia.Loader.Shared.Scaffolding;

public sealed class Log4NetLogger : ILogger
{
    private readonly ILog log;

    public Log4NetLogger(string name)
    {
        // With no repository present, loggerRepository is null and a null name is passed on.
        var loggerRepository = LogManager.GetAllRepositories().FirstOrDefault();
        log = LogManager.GetLogger(loggerRepository?.Name, name);
    }

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
    {
        // Without a formatter the state is not rendered; a fixed notice is logged instead, so the
        // call still leaves a trace.
        string text = ((formatter != null) ? formatter(state, exception) : "[Logger suppressed a log message, formatter has not been provided]");
        switch (logLevel)
        {
            case LogLevel.Trace:
            case LogLevel.Debug:
            // None is written at Debug here, although IsEnabled reports false for it.
            case LogLevel.None:
                log.Debug(text, exception);
                break;
            case LogLevel.Information:
                log.Info(text, exception);
                break;
            case LogLevel.Warning:
                log.Warn(text, exception);
                break;
            case LogLevel.Error:
            // Critical is written through Error, while IsEnabled checks IsFatalEnabled for it.
            case LogLevel.Critical:
                log.Error(text, exception);
                break;
            default:
                throw new ArgumentOutOfRangeException("logLevel", logLevel, null);
        }
    }

    public bool IsEnabled(LogLevel logLevel)
    {
        return logLevel switch
        {
            LogLevel.Trace => log.IsDebugEnabled, 
            LogLevel.Debug => log.IsDebugEnabled, 
            LogLevel.Information => log.IsInfoEnabled, 
            LogLevel.Warning => log.IsWarnEnabled, 
            LogLevel.Error => log.IsErrorEnabled, 
            LogLevel.Critical => log.IsFatalEnabled, 
            _ => false, 
        };
    }

    public IDisposable BeginScope<TState>(TState state)
    {
        // Scopes are not tracked; callers get null, which a using statement accepts.
        return null;
    }
}
