/*
 * Plugs into CompareNetObjects a type comparer for exactly T. It reports a difference whenever two
 * T values are unequal under EqualityComparer<T>.Default.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services
{
    internal sealed class ElementTypeComparer<T> : BaseTypeComparer
    {
        private static readonly Type targetType = typeof(T);
        private static readonly IEqualityComparer<T> targetEqualityComparer = EqualityComparer<T>.Default;

        public ElementTypeComparer(RootComparer rootComparer)
            : base(rootComparer)
        {
        }

        public override bool IsTypeMatch(Type type1, Type type2)
        {
            // Exact match on both sides only: a subclass of T, or a pair where just one side is T,
            // is not claimed by this comparer.
            return type1 == targetType && type2 == targetType;
        }

        public override void CompareType(CompareParms parms)
        {
            if (parms.Object1 == null || parms.Object2 == null)
                return;

            var left = default(T);
            var right = default(T);
            if (parms.Object1 is T o1 && parms.Object2 is T o2)
            {
                left = o1;
                right = o2;
            } else
            {
                return;
            }


            // Equal values return without recording anything; the default comparer uses
            // IEquatable<T> when T implements it.
            if (targetEqualityComparer.Equals(left, right))
            {
                return;
            }

            AddDifference(parms);
        }
    }
}
