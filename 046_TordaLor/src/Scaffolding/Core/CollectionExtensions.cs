using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace TordaLor.Scaffolding;

public static class CollectionExtensions
{
    private static readonly ThreadSafeRandom Random = new();

    public static string JoinStrings(this IEnumerable<string> items, string separator)
    {
        return string.Join(separator, items);
    }

    public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
    {
        foreach (var item in items)
        {
            action(item);
        }
    }

    /// <summary>
    /// Value under the key; when there is none, the factory's value is stored and returned.
    /// </summary>
    public static TValue AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> valueFactory)
    {
        if (dictionary.TryGetValue(key, out var existing))
        {
            return existing;
        }

        var value = valueFactory();
        dictionary[key] = value;
        return value;
    }

    /// <summary>
    /// One line per item, for logs: the items joined with the separator.
    /// </summary>
    public static string DumpToTable<T>(this IEnumerable<T> items, string separator)
    {
        return string.Join(separator, items.Select(x => x.DumpToString()));
    }

    public static bool IsEmpty<T>(this IEnumerable<T> items)
    {
        return items switch
        {
            null => true,
            IReadOnlyCollection<T> collection => collection.Count == 0,
            ICollection<T> collection => collection.Count == 0,
            _ => !items.Any()
        };
    }

    public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T> items)
    {
        return items ?? Enumerable.Empty<T>();
    }

    public static IEnumerable<string> ExceptNullOrWhitespaces(this IEnumerable<string> items)
    {
        return items.Where(x => !string.IsNullOrWhiteSpace(x));
    }

    /// <summary>
    /// The items unchanged; throws when the selector gives null for one of them.
    /// </summary>
    public static IEnumerable<T> EnsureNotNull<T, TValue>(this IEnumerable<T> items, Func<T, TValue> selector)
    {
        foreach (var item in items)
        {
            if (selector(item) == null)
            {
                throw new InvalidOperationException($"Value of {item} must not be null");
            }

            yield return item;
        }
    }

    public static T PickRandom<T>(this T[] items)
    {
        if (items == null || items.Length == 0)
        {
            throw new ArgumentException("Cannot pick from an empty array", nameof(items));
        }

        return items[Random.Next(items.Length)];
    }
}

public static class StringExtensions
{
    /// <summary>
    /// string.Format with the current culture.
    /// </summary>
    public static string FormatWith(this string format, params object[] args)
    {
        return string.Format(format, args);
    }

    /// <summary>
    /// UTF-8 bytes of the text.
    /// </summary>
    public static byte[] AsBytes(this string text)
    {
        return System.Text.Encoding.UTF8.GetBytes(text);
    }

    public static bool EqualsIgnoreCase(this string first, string second)
    {
        return string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Byte count as human-readable text, e.g. "1.5 KB".
    /// </summary>
    public static string FormatBytes(this long bytes)
    {
        return ByteSizeLib.ByteSize.FromBytes(bytes).ToString();
    }

    public static string FormatBytes(this int bytes) => FormatBytes((long) bytes);
}

public static class PathUtils
{
    /// <summary>
    /// Whether both paths point at the same place once made absolute; separators and a trailing
    /// separator do not matter, letter case is ignored.
    /// </summary>
    public static bool IsSamePath(string first, string second)
    {
        if (string.IsNullOrWhiteSpace(first) || string.IsNullOrWhiteSpace(second))
        {
            return string.IsNullOrWhiteSpace(first) && string.IsNullOrWhiteSpace(second);
        }

        static string Normalize(string path) => System.IO.Path.TrimEndingDirectorySeparator(System.IO.Path.GetFullPath(path.Replace('\\', System.IO.Path.DirectorySeparatorChar)));
        return string.Equals(Normalize(first), Normalize(second), StringComparison.OrdinalIgnoreCase);
    }
}

/// <summary>
/// Equality comparer built from a lambda; without a hash function every item hashes alike, so
/// equality alone decides.
/// </summary>
public sealed class LambdaEqualityComparer<T> : IEqualityComparer<T>
{
    private readonly Func<T, T, bool> equals;
    private readonly Func<T, int> hash;

    public LambdaEqualityComparer(Func<T, T, bool> equals, Func<T, int> hash = null)
    {
        this.equals = equals ?? throw new ArgumentNullException(nameof(equals));
        this.hash = hash;
    }

    public bool Equals(T x, T y) => equals(x, y);

    public int GetHashCode(T obj) => hash?.Invoke(obj) ?? 0;
}

/// <summary>
/// Thrown when an object is asked to do something its current state does not allow.
/// </summary>
public class InvalidStateException : Exception
{
    public InvalidStateException(string message) : base(message)
    {
    }

    public InvalidStateException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
