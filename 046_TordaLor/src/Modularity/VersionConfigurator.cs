using System;
using System.Collections.Concurrent;

namespace TordaLor.Modularity;

/// <summary>
/// Brings versioned configurations to the current shape of their type: the translation registered
/// for a type runs on each of its instances whose Version is set, so also while one is read from
/// its stored form. Types with no translation are left as they are.
/// </summary>
public static class VersionConfigurator
{
    private static readonly ConcurrentDictionary<Type, Action<IHasVersion>> Translations = new();

    public static void Register<T>(Action<T> translation) where T : IHasVersion
    {
        Translations[typeof(T)] = x => translation((T) x);
    }

    public static void Translate<T>(T config) where T : IHasVersion
    {
        if (config != null && Translations.TryGetValue(config.GetType(), out var translation))
        {
            translation(config);
        }
    }
}
