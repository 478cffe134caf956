using System;
using System.Collections.Generic;
using System.Linq;

namespace TordaLor.Scaffolding;

/// <summary>
/// Sequence helpers this part uses for printing and hashing patterns; internal here so they cannot clash
/// with TordaLor core ones.
/// </summary>
internal static class SequenceExtensions
{
    /// <summary>
    /// The items formatted by selector and joined with ", ".
    /// </summary>
    public static string Join<T>(this IEnumerable<T> items, Func<T, string> selector)
    {
        return string.Join(", ", items.Select(selector));
    }

    /// <summary>
    /// Hash of the items in order, so equal sequences give equal hashes.
    /// </summary>
    public static int GetSequenceHashCode<T>(this IEnumerable<T> items)
    {
        var hash = new HashCode();
        foreach (var item in items)
        {
            hash.Add(item);
        }

        return hash.ToHashCode();
    }
}
