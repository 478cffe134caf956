/*
 * Compares values of one exact type T inside the CompareNetObjects engine, using the default
 * equality comparer of T and recording a difference when two values are unequal.
 */
using KellermanSoftware.CompareNetObjects.TypeComparers;
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;

namespace TordaLor.Services;

internal sealed class GenericTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type ComparedType = typeof(T);
    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

    public GenericTypeComparer(RootComparer rootComparer)
        : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // This is exact type equality, not assignability, so a subclass of T is left to other
        // comparers.
        return type1 == ComparedType && type2 == ComparedType;
    }

    public override void CompareType(CompareParms parms)
    {
        // Pairs with a null side or a side that is not a T are skipped without recording a
        // difference.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }
        if (!(parms.Object1 is T first) || !(parms.Object2 is T second))
        {
            return;
        }
        if (!Comparer.Equals(first, second))
        {
            AddDifference(parms);
        }
    }
}
