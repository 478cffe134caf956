/*
 * Hooks into a CompareNetObjects comparison. When both runtime types are exactly TItem, the two
 * values are judged as a whole by the default equality comparer, and a mismatch records one
 * difference.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<TItem> : BaseTypeComparer
{
    private static readonly Type TypeOfTitem = typeof(TItem);
    private static readonly IEqualityComparer<TItem> Comparer = EqualityComparer<TItem>.Default;

    public ExactTypeComparer([NotNull] RootComparer rootComparer)
        : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        // Only exact type equality matches, so types derived from TItem fall through to other
        // comparers.
        return type1 == TypeOfTitem && type2 == TypeOfTitem;
    }

    public override void CompareType(CompareParms parms)
    {
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is TItem left && parms.Object2 is TItem right)
        {
            // Uses IEquatable<TItem> when TItem implements it, otherwise Object.Equals.
            var areEqual = Comparer.Equals(left, right);
            if (areEqual)
            {
                return;
            }
	        
            AddDifference(parms);
        }
    }
}
