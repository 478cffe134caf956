/*
 * Supplies a CompareNetObjects type comparer that handles only pairs whose runtime types are both
 * exactly T. It records a difference when EqualityComparer<T>.Default reports the two values
 * unequal. The library asks IsTypeMatch first and then calls CompareType with the pair.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services
{
    internal sealed class ExactTypeComparer<T> : BaseTypeComparer
    {
        private static readonly Type TargetType = typeof(T);
        private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

        public ExactTypeComparer(RootComparer rootComparer) 
            : base(rootComparer)
        {
        }

        public override bool IsTypeMatch(Type type1, Type type2)
        {
            // The match is exact, so a subclass of T, or a pair where only one side is T, is left
            // to other comparers.
            return type1 == TargetType && type2 == TargetType;
        }

        public override void CompareType(CompareParms parms)
        {
            // If either side is null nothing is recorded, so null against a non-null value
            // produces no difference from this comparer.
            if (parms.Object1 == null || parms.Object2 == null)
            {
                return;
            }

            T val1;
            if (parms.Object1 is T key1)
            {
                val1 = key1;
            }
            else
            {
                return;
            }

            T val2;
            if (parms.Object2 is T key2)
            {
                val2 = key2;
            }
            else
            {
                return;
            }
 
            if (Comparer.Equals(val1, val2))
            {
                return;
            }

            AddDifference(parms);
        }
    }
}
