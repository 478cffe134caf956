/*
 * Acts as a CompareNetObjects type comparer for values whose two types are exactly T. It judges
 * them with T's default equality comparer instead of walking their members, and records a single
 * difference when they are unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services
{
    internal sealed class EqualityValueComparer<T> : BaseTypeComparer
    {
        private static readonly Type ComparedType = typeof(T);
        private static readonly IEqualityComparer<T> ValueComparer = EqualityComparer<T>.Default;

        public EqualityValueComparer(RootComparer rootComparer) : base(rootComparer)
        {
        }

        public override bool IsTypeMatch(Type type1, Type type2)
        {
            // Only an exact match counts: a type derived from T, or a pair where just one side is
            // T, is not taken by this comparer.
            return type1 == ComparedType && type2 == ComparedType;
        }

        public override void CompareType(CompareParms parms)
        {
            // A null on either side returns with no difference recorded.
            if (parms.Object1 == null || parms.Object2 == null)
            {
                return;
            }

            T left, right;
            if (parms.Object1 is not T || parms.Object2 is not T)
                return;

            left = (T)parms.Object1;
            right = (T)parms.Object2;

            if (ValueComparer.Equals(left, right))
            {
                return;
            }

            AddDifference(parms);
        }
    }
}
