/*
 * Implements ILoggerFactory over the single provider injected at construction, and forwards every
 * CreateLogger call to it.
 */
using System;
using System.Collections.Concurrent;
using log4net;
using log4net.Repository;
using Microsoft.Extensions.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Scaffolding;

internal sealed class ProviderLoggerFactory : DisposableReactiveObject, ILoggerFactory, IDisposable
{
    private readonly ILoggerProvider provider;

    public ProviderLoggerFactory(ILoggerProvider loggerProvider)
    {
        // The provider is passed through AddTo with the base Anchors, and the returned value is
        // the one kept.
        provider = loggerProvider.AddTo(base.Anchors);
    }

    public ILogger CreateLogger(string categoryName)
    {
        return provider.CreateLogger(categoryName);
    }

    public void AddProvider(ILoggerProvider loggerProvider)
    {
        // Adding providers later is rejected, so the injected provider stays the only source of
        // loggers.
        throw new NotSupportedException(LocalizedStrings.GetString(5215));
    }
}
