/*
 * Plugs into the CompareNetObjects pipeline as a type comparer for pairs whose types are both
 * exactly T, judging them with EqualityComparer<T>.Default instead of walking their members. The
 * root comparer calls IsTypeMatch, then CompareType, which records a difference only when that
 * equality fails.
 */
using KellermanSoftware.CompareNetObjects.TypeComparers;
using System.Collections.Generic;
using System;

namespace TordaLor.Services;

internal sealed class ComparerObjectTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type comparerObjectType = typeof(T);
    private static readonly IEqualityComparer<T> comparer = EqualityComparer<T>.Default;

    public ComparerObjectTypeComparer(KellermanSoftware.CompareNetObjects.RootComparer rootComparer)
        : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(System.Type type1, System.Type type2)
    {
        return type1 == comparerObjectType && type2 == comparerObjectType;
    }

    public override void CompareType(KellermanSoftware.CompareNetObjects.CompareParms parms)
    {
        // With null on either side it returns without recording anything, so a null-versus-value
        // pair is not reported by this comparer.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not T comparable)
        {
            return;
        }

        if (parms.Object2 is not T other)
        {
            return;
        }

        if (comparer.Equals(comparable, other))
        {
            return;
        }

        AddDifference(parms);
    }
}
