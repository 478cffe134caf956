/*
 * Plugs into the CompareNetObjects comparison pipeline as a type comparer that claims a pair only
 * when both runtime types are exactly T, not subtypes. It records a difference when the default
 * equality comparer for T says the two values differ.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services
{
    internal sealed class ExactTypeComparer<T> : BaseTypeComparer
    {
        private static readonly Type ComparedType = typeof(T);
        private static readonly IEqualityComparer<T> ValueComparer = EqualityComparer<T>.Default;

        public ExactTypeComparer(RootComparer rootComparer) : base(rootComparer)
        {
        }

        public override bool IsTypeMatch(Type type1, Type type2)
        {
            return type1 == ComparedType && type2 == ComparedType;
        }

        public override void CompareType(CompareParms parms)
        {
            // A null on either side is skipped, so this comparer adds no difference for a
            // null-versus-value pair.
            if (parms.Object1 == null || parms.Object2 == null)
            {
                return;
            }

            if (parms.Object1 is not T first || parms.Object2 is not T second)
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
}
