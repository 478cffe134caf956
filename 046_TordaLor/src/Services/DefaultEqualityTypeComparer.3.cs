/*
 * Plugs into CompareNetObjects so that pairs whose two sides are both exactly T are compared with
 * EqualityComparer<T>.Default, recording one difference when they are unequal rather than
 * comparing their members.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class DefaultEqualityTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type TargetType = typeof(T);
    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

    public DefaultEqualityTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }
        
    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Exact type equality, so a derived type on either side does not match.
        return type1 == TargetType && type2 == TargetType;
    }

    public override void CompareType(CompareParms compareParms)
    {
        // A null on either side adds no difference here.
        if (compareParms.Object1 == null || compareParms.Object2 == null)
        {
            return;
        }

        if (compareParms.Object1 is not T x || compareParms.Object2 is not T y)
        {
            return;
        }

        if (Comparer.Equals(x, y))
        {
            return;
        }
            
        this.AddDifference(compareParms);
    }
}
