/*
 * Hooks EqualityComparer<T>.Default into the CompareNetObjects comparison. When both values have
 * exactly type T, CompareType adds a difference only if the default equality comparer says the two
 * values are unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class EqualityComparerComparer<T> : BaseTypeComparer
{
    private static readonly Type targetType = typeof(T);
    private static readonly IEqualityComparer<T> comparer = EqualityComparer<T>.Default;

    public EqualityComparerComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Only an exact match on both sides counts, so subclasses of T or mixed pairs are left to
        // other comparers.
        return type1 == targetType && type2 == targetType;
    }

    public override void CompareType(CompareParms parms)
    {
        // If either side is null, this comparer adds no difference and leaves the pair alone.
        if (parms.Object1 == null || parms.Object2 == null)
            return;
            
        T a, b;

        {
            var candidate = parms.Object1;
            if (!(candidate is T))
                return;
            
            a = (T) candidate;
            candidate = parms.Object2;
            if (!(candidate is T))
                return;
            
            b = (T) candidate;
        }

        if(comparer.Equals(a, b))
            return;

        AddDifference(parms);
    }
}
