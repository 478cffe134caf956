/*
 * Plugs into CompareNetObjects for values whose runtime types are both exactly T, judges them with
 * T's default equality and records one difference when they are unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class GenericTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type type = typeof(T);
    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

    public GenericTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Requires exact type equality, so subclasses of T or mixed types are not matched.
        return type1 == type && type2 == type;
    }

    public override void CompareType(CompareParms parms)
    {
        // When either side is null, nothing is reported here.
        if (parms.Object1 is null || parms.Object2 is null)
        {
            return;
        }

        if (parms.Object1 is not T || parms.Object2 is not T)
        {
            return;
        }

        var a = (T) parms.Object1;
        var b = (T) parms.Object2;

        if (Comparer.Equals(a, b))
        {
            return;
        }
        AddDifference(parms);
    }
}
