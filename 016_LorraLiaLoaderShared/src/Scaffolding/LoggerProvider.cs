/*
 * ILoggerProvider that caches one Log4NetLogger per category name, so repeated requests for a
 * category return the same logger.
 */
using System.Collections.Concurrent;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public sealed class LoggerProvider : ILoggerProvider
    {
        private readonly ConcurrentDictionary<string, ILogger> loggers = new ConcurrentDictionary<string, ILogger>();
        
        public void Dispose()
        {
        }

        public ILogger CreateLogger(string categoryName)
        {
            // Under a race GetOrAdd may build two loggers, but only one is stored and both callers
            // get it. A null category throws ArgumentNullException.
            return loggers.GetOrAdd(categoryName, x => new Log4NetLogger(categoryName));
        }
    }
}
