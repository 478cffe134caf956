/*
 * ILoggerFactory that forwards every CreateLogger call to the single ILoggerProvider injected at
 * construction, which is registered with this object's Anchors.
 */
using Microsoft.Extensions.Logging;
using TordaLor.Scaffolding;
using System;

namespace LorraLia.Loader.Shared.Scaffolding
{
    internal sealed class LoggerFactoryAdapter : DisposableReactiveObject, ILoggerFactory
    {
        private readonly ILoggerProvider underlyingProvider;

        public LoggerFactoryAdapter(ILoggerProvider provider)
        {
            underlyingProvider = provider.AddTo(Anchors);
        }
        
        public ILogger CreateLogger(string categoryName)
        {
            return underlyingProvider.CreateLogger(categoryName);
        }

        public void AddProvider(ILoggerProvider provider)
        {
            // Adding providers is refused by throwing, so the injected provider stays the only
            // source of loggers.
            throw new NotSupportedException("Not supported");
        }
    }
}
