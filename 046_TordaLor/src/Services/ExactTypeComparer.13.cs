/*
 * Plugs into the CompareNetObjects pipeline for pairs whose runtime types are both exactly T. It
 * compares them with T's default equality comparer and records one difference when they are
 * unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type AssignableType = typeof(T);
    private static readonly IEqualityComparer<T> Equality = EqualityComparer<T>.Default;

    public ExactTypeComparer(RootComparer rootComparer) : base(rootComparer) { }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // This is exact type equality, not assignability, so a subclass of T on either side does
        // not match.
        return type1 == AssignableType && type2 == AssignableType;
    }

    public override void CompareType(CompareParms parms)
    {
        // A null on either side returns without recording a difference from this comparer.
        if (parms.Object1 is null || parms.Object2 is null)
        {
            return;
        }

        switch (parms.Object1)
        {
            case T t1 when parms.Object2 is T t2:
            {
                if (Equality.Equals(t1, t2))
                {
                    return;
                }
                AddDifference(parms);
                break;
            }
        }
    }
}
