/*
 * A CompareNetObjects type comparer that takes over only when both values have exactly the runtime
 * type T. It judges them with T's default equality and records a difference when that equality
 * says they are unequal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class TypeEqualityComparer<T> : BaseTypeComparer
{
    private static readonly Type TargetType = typeof(T);
    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

    public TypeEqualityComparer(RootComparer root) : base(root)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        return type1 == TargetType && type2 == TargetType;
    }

    public override void CompareType(CompareParms parms)
    {
        // A null on either side records nothing from this comparer.
        if (parms.Object1 is null || parms.Object2 is null)
        {
            return;
        }

        if (parms.Object1 is not T expected || parms.Object2 is not T actual || Comparer.Equals(expected, actual))
        {
            return;
        }

        AddDifference(parms);
    }
}
