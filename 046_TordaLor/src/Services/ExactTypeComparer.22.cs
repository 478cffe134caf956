/*
 * Compares two values of exactly type T with T's default equality, as a type comparer for the
 * object-comparison library. It records a difference only when both values are non-null instances
 * of T that are not equal.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services
{
    internal sealed class ExactTypeComparer<T> : BaseTypeComparer
    {
        private static readonly Type targetType = typeof(T);
        private static readonly IEqualityComparer<T> equalityComparer = EqualityComparer<T>.Default;
        
        public ExactTypeComparer(RootComparer rootComparer) : base(rootComparer)
        {
        }

        /// <summary>
        /// Both sides must be exactly T, so a subclass of T on either side does not match.
        /// </summary>
        public override bool IsTypeMatch(Type type1, Type type2)
        {
            return type1 == targetType && type2 == targetType;
        }

        public override void CompareType(CompareParms parms)
        {
            var value1 = parms.Object1;
            var value2 = parms.Object2;
            
            if (value1 == null || value2 == null)
            {
                return;
            }
            
            if (value1 is not T typedValue1 || value2 is not T typedValue2)
            {
                return;
            }

            if (equalityComparer.Equals(typedValue1, typedValue2))
            {
                return;
            }

            base.AddDifference(parms);
        }
    }
}
