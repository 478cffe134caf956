/*
 * Adds a comparer to the CompareNetObjects pipeline for one exact type. It claims a pair only when
 * both runtime types are exactly TPoco, and it records a difference when the default equality
 * comparer reports the two values unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class GenericTypeComparer<TPoco> : BaseTypeComparer
{
    private static readonly Type pocoType = typeof(TPoco);
    private static readonly IEqualityComparer<TPoco> cachedComparer = EqualityComparer<TPoco>.Default;

    public GenericTypeComparer(RootComparer rootComparer) : 
        base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        return type1 == pocoType && type2 == pocoType;
    }

    public override void CompareType(CompareParms parms)
    {
        if (parms.Object1 == null || parms.Object2 == null)
            return;
        if (parms.Object1 is not TPoco object1 || parms.Object2 is not TPoco object2)
            return;
        // This uses TPoco's own equality instead of walking its members, so values it considers
        // equal add no difference.
        if (cachedComparer.Equals(object1, object2))
            return;
        AddDifference(parms);
    }
}
