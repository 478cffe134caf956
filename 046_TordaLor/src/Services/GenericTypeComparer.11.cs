/*
 * Compares a pair of values of exactly type T with EqualityComparer<T>.Default and records a
 * difference when they are unequal. It plugs into a CompareNetObjects root comparer. If either
 * value is null or is not a T, nothing is recorded.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class GenericTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type TargetType = typeof(T);
    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

    public GenericTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // The types must match T exactly. A subclass of T, or a pair where one side has another
        // type, is left to other comparers.
        return type1 == TargetType && type2 == TargetType;
    }

    public override void CompareType(CompareParms parms)
    {
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }
        
        T x;
        T y;
        
        if (parms.Object1 is T o1)
        {
            x = o1;
        }
        else
        {
            return;
        }
        
        if (parms.Object2 is T o2)
        {
            y = o2;
        }
        else
        {
            return;
        }

        var isEqual = Comparer.Equals(x, y);
        if (isEqual)
        {
            return;
        }

        AddDifference(parms);
    }
}
