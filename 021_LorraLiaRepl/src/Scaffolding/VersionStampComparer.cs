/*
 * Orders Roslyn version stamps by their own CompareTo, for use wherever an IComparer is required.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Scaffolding;

public sealed class VersionStampComparer : LazyReactiveObject<VersionStampComparer>, IComparer<VersionStamp>
{
    public int Compare(VersionStamp x, VersionStamp y)
    {
        return x.CompareTo(y);
    }
}
