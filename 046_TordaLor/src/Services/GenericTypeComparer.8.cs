/*
 * Plugs a strict value comparison for one type T into the CompareNetObjects pipeline: the library
 * asks IsTypeMatch whether this comparer handles a pair of types, then calls CompareType, which
 * records a difference only when both objects are T and the default equality comparer finds them
 * unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class GenericTypeComparer<T> : BaseTypeComparer
{
    public GenericTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Exact match only, so a subclass of T, or a pair where one side is another type, is left
        // to other comparers.
        return type1 == ComparedType && type2 == ComparedType;
    }

    public override void CompareType(CompareParms parms)
    {
        if (parms.Object1 is null || parms.Object2 is null)
        {
            return;
        }

        if (parms.Object1 is not T val1)
        {
            return;
        }

        if (parms.Object2 is not T val2)
        {
            return;
        }

        if (ValueComparer.Equals(val1, val2))
        {
            return;
        }

        AddDifference(parms);
    }

    private static readonly Type ComparedType = typeof(T);
    private static readonly IEqualityComparer<T> ValueComparer = EqualityComparer<T>.Default;
}
