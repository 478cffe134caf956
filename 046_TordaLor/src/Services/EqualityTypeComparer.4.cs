/*
 * Plugs into CompareNetObjects as a type comparer for values whose runtime type is exactly T,
 * judging them only by EqualityComparer<T>.Default instead of walking their members. A pair with a
 * null side or a non-T side is skipped and records no difference.
 */
using System;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace TordaLor.Services;

internal sealed class EqualityTypeComparer<T> : BaseTypeComparer
{
    public EqualityTypeComparer(RootComparer rootComparer)
        : base( rootComparer )
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Both sides must be exactly typeof(T); a subclass of T or a pair of mixed types is not
        // matched here.
        return type1 == EqualityTypeComparer<T>.ComparedType && type2 == EqualityTypeComparer<T>.ComparedType;
    }

    public override void CompareType(CompareParms parms)
    {
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not T first)
        {
            return;
        }

        if (parms.Object2 is not T second)
        {
            return;
        }

        if (!EqualityTypeComparer<T>.Comparer.Equals(first, second))
        {
            AddDifference(parms);
        }
    }

    private static readonly Type ComparedType = typeof(T);
    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;
}
