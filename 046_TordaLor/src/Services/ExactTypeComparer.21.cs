/*
 * Acts as a custom CompareNetObjects comparer for exactly type T. It takes a pair of values only
 * when both runtime types equal T, and records a difference when EqualityComparer<T>.Default says
 * the two values differ.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type ComparedType = typeof(T);
    private static readonly IEqualityComparer<T?> ValueComparer = EqualityComparer<T>.Default;
    public ExactTypeComparer(RootComparer rootComparer)
        : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Exact type equality means a subclass of T is not handled here.
        return type1 == ComparedType && type2 == ComparedType;
    }

    public override void CompareType(CompareParms parms)
    {
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        object obj = parms.Object1;
        if (!(obj is T first))
        {
            return;
        }

        obj = parms.Object2;
        if (!(obj is T second) || ValueComparer.Equals(first, second))
        {
            return;
        }

        AddDifference(parms);
    }
}
