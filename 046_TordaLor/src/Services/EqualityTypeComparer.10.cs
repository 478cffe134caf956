/*
 * Plugs into the compare-net-objects library as a type comparer for values whose runtime types are
 * both exactly TEnum, and records a difference only when the default equality comparer finds the
 * two values unequal.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.Reports;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services
{
    internal sealed class EqualityTypeComparer<TEnum> : BaseTypeComparer
    {
        private static readonly Type typeOfLog = typeof(TEnum);
        private static readonly IEqualityComparer<TEnum> comparer = EqualityComparer<TEnum>.Default;

        public EqualityTypeComparer(RootComparer rootComparer)
            : base(rootComparer)
        {
        }

        public override bool IsTypeMatch(Type type1, Type type2)
        {
            // Both sides must be exactly TEnum; any other pairing is left to the library's other
            // comparers.
            return type1 == typeOfLog && type2 == typeOfLog;
        }

        public override void CompareType(CompareParms parms)
        {
            // A null on either side, or a value that is not a TEnum, ends the comparison without
            // recording a difference.
            if (parms.Object1 == null || parms.Object2 == null)
            {
                return;
            }

            if (!(parms.Object1 is TEnum firstValue))
            {
                return;
            }

            if (!(parms.Object2 is TEnum secondValue))
            {
                return;
            }
            
            if (comparer.Equals(firstValue, secondValue))
            {
                return;
            }
            
            AddDifference(parms);
        }
    }
}
