/*
 * Plugs into the CompareNetObjects pipeline as a comparer that claims a pair only when both
 * runtime types are exactly TVal. It records a difference when the default equality comparer for
 * TVal reports the two values unequal. A null object, or one that fails the TVal pattern match,
 * returns early without recording anything.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services
{
    internal sealed class ExactTypeComparer<TVal> : BaseTypeComparer
    {
        private static readonly Type SpecificType = typeof(TVal);
        private static readonly IEqualityComparer<TVal> EqualityComparer = System.Collections.Generic.EqualityComparer<TVal>.Default;

        public ExactTypeComparer(RootComparer rootComparer) : base(rootComparer)
        {
        }

        public override bool IsTypeMatch(Type type1, Type type2)
        {
            // Both sides must equal typeof(TVal) itself, so a subclass or a mixed pair does not
            // match and is left to other comparers.
            return type1 == SpecificType && type2 == SpecificType;
        }

        public override void CompareType(CompareParms parms)
        {
            if (parms.Object1 == null || parms.Object2 == null)
            {
                return;
            }

            TVal value1;
            TVal value2;

            object obj1 = parms.Object1;
            if (obj1 is TVal a1)
            {
                value1 = a1;
            }
            else
            {
                return;
            }

            obj1 = parms.Object2;
            if (obj1 is TVal b1)
            {
                value2 = b1;
            }
            else
            {
                return;
            }

            if (EqualityComparer.Equals(value1, value2))
            {
                return;
            }

            AddDifference(parms);
        }
    }
}
