/*
 * Logger factory that passes every CreateLogger call to a single provider fixed at construction,
 * and refuses any provider added later.
 */
using System;
using Microsoft.Extensions.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding
{
    internal sealed class CheckingNullLoggerFactory : DisposableReactiveObject, ILoggerFactory
    {
        private readonly ILoggerProvider provider;

        public CheckingNullLoggerFactory(ILoggerProvider provider)
        {
            // AddTo(Anchors) enlists the provider with this object's Anchors and returns it, and
            // that returned value is what gets stored.
            this.provider = provider.AddTo(Anchors);
        }

        public ILogger CreateLogger(string categoryName)
        {
            return provider.CreateLogger(categoryName);
        }

        public void AddProvider(ILoggerProvider provider)
        {
            throw new NotSupportedException("Adding logger providers is not supported");
        }
    }
}
