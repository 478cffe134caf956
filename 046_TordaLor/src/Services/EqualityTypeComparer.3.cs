/*
 * Compares two values of exactly type T with EqualityComparer<T>.Default inside the
 * CompareNetObjects pipeline, and records one difference when they are unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class EqualityTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type TargetType = typeof(T);
    private static readonly IEqualityComparer<T> TargetEqualityComparer = EqualityComparer<T>.Default;

    public EqualityTypeComparer(KellermanSoftware.CompareNetObjects.RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Matching uses exact type equality, so a subclass of T, or a pair where only one side is
        // T, is left to other comparers.
        if (type1 != TargetType)
        {
            return false;
        }

        return type2 == TargetType;
    }

    public override void CompareType(KellermanSoftware.CompareNetObjects.CompareParms parms)
    {
        T? obj1;
        // A null on either side returns without recording any difference.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }
        
        if (parms.Object1 is T x)
        {
            obj1 = x;
        }
        else
        {
            return;
        }

        if (parms.Object2 is not T obj2)
        {
            return;
        }
        
        if (TargetEqualityComparer.Equals(obj1, obj2))
        {
            return;
        }

        AddDifference(parms);
    }
}
