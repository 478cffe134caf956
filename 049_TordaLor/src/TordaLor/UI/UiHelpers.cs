using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Text;

namespace TordaLor.UI;

internal static class UiHelpers
{
    /// <summary>
    /// Runs the action on every item at once and returns the items.
    /// </summary>
    public static IReadOnlyList<T> ForEach<T>(this IEnumerable<T> items, Action<T> action)
    {
        var list = items.ToList();
        foreach (var item in list)
        {
            action(item);
        }

        return list;
    }

    /// <summary>
    /// Every ordered selection of distinct positions of the array, of every length from 1 to its
    /// length; e.g. [a, b] gives [a], [b], [a, b], [b, a].
    /// </summary>
    public static IEnumerable<T[]> ToVariations<T>(this T[] items)
    {
        IEnumerable<int[]> Extend(int[] prefix)
        {
            foreach (var index in Enumerable.Range(0, items.Length).Where(x => !prefix.Contains(x)))
            {
                var next = prefix.Append(index).ToArray();
                yield return next;
                foreach (var longer in Extend(next))
                {
                    yield return longer;
                }
            }
        }

        return Extend(Array.Empty<int>()).Select(x => x.Select(i => items[i]).ToArray());
    }

    public static string JoinStrings(this IEnumerable<string> items, char separator)
    {
        return string.Join(separator, items);
    }

    /// <summary>
    /// The selector's results, skipping the items it throws for.
    /// </summary>
    public static IEnumerable<TResult> SelectSafe<T, TResult>(this IEnumerable<T> items, Func<T, TResult> selector)
    {
        foreach (var item in items)
        {
            TResult result;
            try
            {
                result = selector(item);
            }
            catch (Exception)
            {
                continue;
            }

            yield return result;
        }
    }

    public static bool IsUnique<T>(this IEnumerable<T> items)
    {
        var seen = new HashSet<T>();
        return items.All(seen.Add);
    }

    /// <summary>
    /// Each value with the one before it; the first has default as previous.
    /// </summary>
    public static IObservable<(T Previous, T Current)> WithPrevious<T>(this IObservable<T> source)
    {
        return source.Scan((Previous: default(T), Current: default(T)), (pair, value) => (pair.Current, value));
    }

    /// <summary>
    /// The bytes as hex, bytesPerLine per line.
    /// </summary>
    public static string DumpToHex(this byte[] data, int bytesPerLine)
    {
        var builder = new StringBuilder();
        for (var offset = 0; offset < data.Length; offset += bytesPerLine)
        {
            builder.AppendLine(Convert.ToHexString(data, offset, Math.Min(bytesPerLine, data.Length - offset)));
        }

        return builder.ToString();
    }

    /// <summary>
    /// At most the first count characters.
    /// </summary>
    public static string TakeChars(this string text, int count)
    {
        return text == null || text.Length <= count ? text : text[..count];
    }

    public static string ToHexadecimal(this IntPtr value)
    {
        return value.ToInt64().ToString("X8");
    }

    public static long Area(this System.Drawing.Size size)
    {
        return (long)size.Width * size.Height;
    }
}
