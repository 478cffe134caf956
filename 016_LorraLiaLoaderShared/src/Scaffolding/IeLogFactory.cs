/*
 * Logger provider that keeps one Log4NetLogger per category name, so later requests for the same
 * name return the cached instance.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;

namespace LorraLia.Loader.Shared.Scaffolding
{
    public sealed class IeLogFactory : ILoggerProvider
    {
        private readonly ConcurrentDictionary<string, ILogger> loggers;

        public IeLogFactory()
        {
            this.loggers = new ConcurrentDictionary<string, ILogger>();
        }

        /// <summary>
        /// There is nothing to release here, and cached loggers remain in the dictionary.
        /// </summary>
        public void Dispose()
        {
        }

        public ILogger CreateLogger(string categoryName)
        {
            return loggers.GetOrAdd(categoryName, x => new Log4NetLogger(x));
        }
    }
}
