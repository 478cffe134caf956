/*
 * Lets CompareNetObjects judge values whose runtime type is exactly T with T's default equality,
 * rather than walking their members; an unequal pair of non-null values yields one recorded
 * difference.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type ComparedType = typeof(T);

    private static readonly IEqualityComparer<T> ValueComparer = EqualityComparer<T>.Default;

    public ExactTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    /// <summary>
    /// A subclass of T on either side fails this match.
    /// </summary>
    public override bool IsTypeMatch(Type type1, Type type2)
    {
        return type1 == ComparedType && type2 == ComparedType;
    }

    public override void CompareType(CompareParms parms)
    {
        // A null on either side ends the check with no difference recorded here.
        if (parms.Object1 is null || parms.Object2 is null)
        {
            return;
        }

        if (parms.Object1 is not T first)
        {
            return;
        }

        if (parms.Object2 is not T second)
        {
            return;
        }

        if (ValueComparer.Equals(first, second))
        {
            return;
        }

        AddDifference(parms);
    }
}
