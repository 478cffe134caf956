/*
 * Handles values whose type is exactly TEnum in the CompareNetObjects pipeline. It compares them
 * with the default equality comparer and records a difference only when the two are unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services
{
    internal sealed class ExactTypeComparer<TEnum> : BaseTypeComparer
    {
        private static readonly Type typeInfo = typeof(TEnum);
        private static readonly IEqualityComparer<TEnum> comparer = EqualityComparer<TEnum>.Default;

        public ExactTypeComparer(RootComparer rootComparer)
            : base(rootComparer)
        {
        }

        public override bool IsTypeMatch(Type type1, Type type2)
        {
            // Both sides must be exactly TEnum, so derived or mixed type pairs are left to other
            // comparers.
            return type1 == typeInfo && type2 == typeInfo;
        }

        public override void CompareType(CompareParms parms)
        {
            // A null on either side returns without recording any difference.
            if (parms.Object1 == null || parms.Object2 == null)
            {
                return;
            }
            
            if (parms.Object1 is not TEnum enum1 || parms.Object2 is not TEnum enum2) return;
            if (comparer.Equals(enum1, enum2))
            {
                return;
            }

            AddDifference(parms);
        }
    }
}
