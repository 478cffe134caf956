/*
 * Plugs into the CompareNetObjects library as a custom type comparer that treats values of exactly
 * type T as single values, compared with EqualityComparer<T>.Default instead of member by member.
 * The root comparer calls IsTypeMatch to choose this comparer, then calls CompareType, which
 * records a difference only when both objects are T and not equal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type MatchingType = typeof(T);

    private static readonly IEqualityComparer<T> ValueComparer = EqualityComparer<T>.Default;

    public ExactTypeComparer(RootComparer rootComparer)
      : base(rootComparer)
    {

    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Both runtime types must equal T exactly, so derived types and a pair of T and another
        // type fall to other comparers.
        return type1 == MatchingType && type2 == MatchingType;
    }

    public override void CompareType(CompareParms parms)
    {
        // When either side is null, it returns without recording a difference.
        if (parms.Object1 == null || parms.Object2 == null)
            return;

        if (!(parms.Object1 is T a) || !(parms.Object2 is T b))
            return;

        if (ValueComparer.Equals(a, b))
            return;

        AddDifference(parms);
    }
}
