/*
 * Plugs into CompareNetObjects as the comparer for one exact type T, judging equality with
 * EqualityComparer<T>.Default instead of comparing members one by one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class TypedValueComparer<T> : BaseTypeComparer
{
    private static readonly Type Type = typeof(T);

    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

    public TypedValueComparer(RootComparer instance) : base(instance)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Both types must be exactly T; subclasses of T do not match.
        return type1 == Type && type2 == Type;
    }


    public override void CompareType(CompareParms parms)
    {
        // A null on either side, or a value that is not a T, records no difference here.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not T value1)
        {
            return;
        }

        if (parms.Object2 is not T value2)
        {
            return;
        }

        if (Comparer.Equals(value1, value2))
        {
            return;
        }

        AddDifference(parms);
    }
}
