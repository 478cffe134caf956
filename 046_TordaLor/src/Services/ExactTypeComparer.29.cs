/*
 * Plugs into CompareNetObjects as a comparer for exactly one type T: it claims a pair only when
 * both runtime types equal T, then compares them with T's default equality comparer and records a
 * difference when they disagree.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services
{
    internal sealed class ExactTypeComparer<T> : BaseTypeComparer
    {
        private static readonly Type ComparedType = typeof(T);
        private static readonly IEqualityComparer<T> ValueComparer = EqualityComparer<T>.Default;
        
        public ExactTypeComparer(KellermanSoftware.CompareNetObjects.RootComparer rootComparer) : base(rootComparer)
        {
        }

        /// <summary>
        /// Subclasses and interfaces of T do not match, since the types are compared with ==.
        /// </summary>
        public override bool IsTypeMatch(Type type1, Type type2)
        {
            return type1 == ComparedType && type2 == ComparedType;
        }

        public override void CompareType(KellermanSoftware.CompareNetObjects.CompareParms parms)
        {
            if (parms.Object1 == null || parms.Object2 == null)
            {
                return;
            }

            if (!(parms.Object1 is T value1 && parms.Object2 is T value2))
            {
                return;
            }
            
            if (!ValueComparer.Equals(value1, value2))
            {
                AddDifference(parms);
            }
        }
    }
}
