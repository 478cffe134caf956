/*
 * Handles values whose runtime type is exactly T on both sides, judging them with T's default
 * equality comparer and recording a difference only when both are non-null T values that compare
 * unequal.
 */
using System;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<T> : BaseTypeComparer
{
    public ExactTypeComparer(RootComparer rootComparer)
        : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type t1, Type t2)
    {
        // Both types must equal T exactly, so a subclass of T on either side is not matched.
        return t1 == TargetType && t2 == TargetType;
    }

    public override void CompareType(CompareParms parms)
    {
        // If either side is null, this comparer records nothing.
        if (parms.Object1 is null || parms.Object2 is null)
        {
            return;
        }

        if (parms.Object1 is not T left || parms.Object2 is not T right)
        {
            return;
        }

        if (ValueComparer.Equals(left, right))
        {
            return;
        }

        AddDifference(parms);
    }

    /// <summary>
    /// Computed once per closed generic type, shared by all instances.
    /// </summary>
    private static readonly Type TargetType = typeof(T);
    private static readonly System.Collections.Generic.IEqualityComparer<T> ValueComparer = System.Collections.Generic.EqualityComparer<T>.Default;
}
