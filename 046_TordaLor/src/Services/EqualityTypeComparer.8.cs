/*
 * A CompareNetObjects type comparer for pairs whose runtime types are both exactly T. It reports a
 * difference when EqualityComparer<T>.Default finds the two values unequal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services
{
    internal sealed class EqualityTypeComparer<T> : BaseTypeComparer
    {
        private static readonly Type Type = typeof(T);
        private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;
        
        public EqualityTypeComparer(RootComparer rootComparer) 
            : base(rootComparer)
        {
        }

        public override bool IsTypeMatch(Type type1, Type type2)
        {
            // The match is by exact type on both sides, so a subclass of T or a mixed pair falls
            // to other comparers.
            return type1 == Type && type2 == Type;
        }
        
        public override void CompareType(CompareParms parms)
        {
            // If either side is null, this comparer returns without adding a difference.
            if (parms.Object1 == null || parms.Object2 == null)
            {
                return;
            }
            
            if (parms.Object1 is T value1 && parms.Object2 is T value2)
            {
                if (!Comparer.Equals(value1, value2))
                {
                    AddDifference(parms);
                }

                return;
            }    
        }
    }
}
