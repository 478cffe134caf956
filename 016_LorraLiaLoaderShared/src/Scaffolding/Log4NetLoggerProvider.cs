/*
 * Hands out one Log4NetLogger per category name, caching them in a concurrent dictionary so
 * repeated requests for a category return the same instance.
 */
using System;
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;

namespace LorraLia.Loader.Shared.Scaffolding;

public sealed class Log4NetLoggerProvider : ILoggerProvider, IDisposable
{
    private readonly ConcurrentDictionary<string, ILogger> loggers;

    public Log4NetLoggerProvider()
    {
        loggers = new ConcurrentDictionary<string, ILogger>();
    }

    public void Dispose()
    {
    }

    public ILogger CreateLogger(string categoryName)
    {
        // Under a race GetOrAdd may build an extra logger, but only one is stored and returned to
        // every caller.
        return loggers.GetOrAdd(categoryName, (string name) => new Log4NetLogger(categoryName));
    }
}
