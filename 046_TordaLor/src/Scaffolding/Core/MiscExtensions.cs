using System;
using System.IO;
using System.Linq;
using DynamicData;
using Newtonsoft.Json;

namespace TordaLor.Scaffolding;

public static class MiscExtensions
{
    /// <summary>
    /// Runs the action when the instance is not null.
    /// </summary>
    public static void Maybe<T>(this T instance, Action action) where T : class
    {
        if (instance != null)
        {
            action();
        }
    }

    /// <summary>
    /// The value as indented JSON.
    /// </summary>
    public static string ToPrettyString(this object value)
    {
        return JsonConvert.SerializeObject(value, Formatting.Indented);
    }

    /// <summary>
    /// Creates the directory when it does not exist; returns it.
    /// </summary>
    public static DirectoryInfo MakeSureDirectoryExists(this DirectoryInfo directory)
    {
        directory.Refresh();
        if (!directory.Exists)
        {
            directory.Create();
            directory.Refresh();
        }

        return directory;
    }
}

public static class TextId
{
    /// <summary>
    /// The first of the values that is neither null nor empty; an empty string when there is none.
    /// </summary>
    public static string GetNonEmpty(params string[] values)
    {
        return values.FirstOrDefault(x => !string.IsNullOrEmpty(x)) ?? string.Empty;
    }
}

/// <summary>
/// Source cache whose items may also come from a parent cache, e.g. variables of a tree of scopes.
/// </summary>
public interface IHierarchicalSourceCache<TObject, TKey> : ISourceCache<TObject, TKey> where TKey : notnull
{
}
