/*
 * Plugs into CompareNetObjects as a comparer for pairs whose runtime types are both exactly T. It
 * judges them with T's default equality comparer and records a difference only when they are
 * unequal, so derived types of T are left to other comparers.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class EqualityTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type typeX = typeof(T);
    private static readonly IEqualityComparer<T> comparer = EqualityComparer<T>.Default;

    public EqualityTypeComparer([NotNull] KellermanSoftware.CompareNetObjects.RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        return type1 == typeX && type2 == typeX;
    }

    public override void CompareType(KellermanSoftware.CompareNetObjects.CompareParms parms)
    {
        // A null on either side ends the check without recording any difference here.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not T x || parms.Object2 is not T y)
        {
            return;
        }

        if (comparer.Equals(x, y))
        {
            return;
        }

        AddDifference(parms);
    }
}
