using System;
using System.Collections.Generic;
using System.Linq;
using TordaLor.Scaffolding;

namespace TordaLor;

internal static class TableDumpExtensions
{
    /// <summary>
    /// One line per item.
    /// </summary>
    public static string DumpToTable<T>(this IEnumerable<T> items)
    {
        return items.DumpToTable(Environment.NewLine);
    }
}
