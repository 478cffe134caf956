using System.Collections.Concurrent;

namespace TordaLor.Scaffolding;

public static class CoreSequenceExtensions
{
    public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> items) where T : class
    {
        return items.Where(x => x != null);
    }

    /// <summary>
    /// The name on the first line, then the items one per line, joined by the separator.
    /// </summary>
    public static string DumpToNamedTable<T>(this IEnumerable<T> items, string name, string separator)
    {
        var list = items.ToArray();
        return $"{name} ({list.Length}):{separator}{string.Join(separator, list.Select(x => x?.ToString()))}";
    }

    /// <summary>
    /// Like ToDictionary, but a repeated key throws with the key and both items in the message.
    /// </summary>
    public static Dictionary<TKey, TValue> ToDictionaryWithThrow<T, TKey, TValue>(this IEnumerable<T> items, Func<T, TKey> keySelector, Func<T, TValue> valueSelector)
    {
        var result = new Dictionary<TKey, TValue>();
        foreach (var item in items)
        {
            var key = keySelector(item);
            var value = valueSelector(item);
            if (!result.TryAdd(key, value))
            {
                throw new ArgumentException($"Duplicate key {key}: existing {result[key]}, new {value}");
            }
        }

        return result;
    }

    /// <summary>
    /// Adds every item; true when at least one of them was not in the set yet.
    /// </summary>
    public static bool AddAny<T>(this ISet<T> set, IEnumerable<T> items)
    {
        var added = false;
        foreach (var item in items)
        {
            added |= set.Add(item);
        }

        return added;
    }

    /// <summary>
    /// Takes items off the queue and hands them to the action on up to maxThreads threads, until the queue is empty;
    /// returns when all are done.
    /// </summary>
    public static void Process<T>(this ConcurrentQueue<T> queue, Action<T> action, int maxThreads = 1)
    {
        void Worker()
        {
            while (queue.TryDequeue(out var item))
            {
                action(item);
            }
        }

        var workers = Enumerable.Range(0, Math.Max(1, maxThreads) - 1).Select(_ => Task.Run(Worker)).ToArray();
        Worker();
        Task.WaitAll(workers);
    }

    /// <summary>
    /// The text cut to at most maxLength characters: its start and end with "..." between them.
    /// </summary>
    public static string TakeMidChars(this string text, int maxLength)
    {
        if (text == null || text.Length <= maxLength)
        {
            return text;
        }

        const string ellipsis = "...";
        var head = (maxLength - ellipsis.Length + 1) / 2;
        var tail = Math.Max(0, maxLength - ellipsis.Length - head);
        return text[..head] + ellipsis + text[^tail..];
    }

    /// <summary>
    /// Disposes the value when it is disposable; a failure is written to the trace and swallowed.
    /// </summary>
    public static void DisposeSafely(this object value)
    {
        try
        {
            (value as IDisposable)?.Dispose();
        }
        catch (Exception e)
        {
            System.Diagnostics.Trace.WriteLine($"Failed to dispose {value}: {e}");
        }
    }
}
