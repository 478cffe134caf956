/*
 * Adds a CompareNetObjects type comparer that handles a pair of values only when both runtime
 * types are exactly T. It then compares them with T's default equality comparer and records a
 * difference when they are unequal. If either value is null, it returns without recording
 * anything.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services
{
    internal sealed class GenericTypeComparer<T> : BaseTypeComparer
    {
        private static readonly Type TargetType = typeof(T);
        private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

        public GenericTypeComparer(RootComparer rootComparer) : base(rootComparer)
        {
        }

        public override bool IsTypeMatch(Type type1, Type type2)
        {
            // Exact type equality: subclasses of T and other types are left to other comparers.
            return type1 == TargetType && type2 == TargetType;
        }

        public override void CompareType(CompareParms parms)
        {
            if (parms.Object1 == null || parms.Object2 == null)
            {
                return;
            }

            // When a value is not a T, the equality check is skipped and a difference is recorded.
            if (parms.Object1 is T first
                && parms.Object2 is T second)
            {
                if (Comparer.Equals(first, second))
                {
                    return;
                }
            }

            AddDifference(parms);
        }
    }
}
