/*
 * Plugs into the object-comparison library as a comparer for values whose runtime type is exactly
 * T, reporting a difference when EqualityComparer<T>.Default says two such values differ. Pairs
 * where either side is null, or either value is not a T, are passed over without recording
 * anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class DefaultEqualityTypeComparer<T> : BaseTypeComparer
{
    public DefaultEqualityTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    private static readonly Type type = typeof(T);
    private static readonly IEqualityComparer<T> comparer = EqualityComparer<T>.Default;
    
    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Exact type equality, so a subclass of T or an interface type is not matched and falls to
        // other comparers.
        return type1 == type && type2 == type;
    }

    public override void CompareType(CompareParms parms)
    {
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }
        
        if (parms.Object1 is not T val1)
            return;

        if (parms.Object2 is not T val2)
            return;
        
        // Equal values return early, leaving parms without a difference entry.
        if (comparer.Equals(val1, val2))
        {
            return;
        }

        AddDifference(parms);
    }
}
