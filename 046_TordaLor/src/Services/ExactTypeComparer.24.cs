/*
 * Handles value comparison for exactly one type T inside a CompareNetObjects root comparer. It
 * claims a pair only when both runtime types equal T, then compares them with the default equality
 * comparer for T and records a difference when they are unequal. A null on either side, or an
 * object that is not a T, adds nothing.
 */
using System;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services
{
    internal sealed class ExactTypeComparer<T> : BaseTypeComparer
    {
        private static readonly Type TType = typeof(T);
        private static readonly System.Collections.Generic.IEqualityComparer<T> TComparer = System.Collections.Generic.EqualityComparer<T>.Default;

        public ExactTypeComparer(RootComparer rootComparer) : base(rootComparer)
        {
        }

        public override bool IsTypeMatch(Type type1, Type type2)
        {
            // Exact type equality, so a subclass of T or a boxed value of another type never
            // routes here.
            return type1 == TType && type2 == TType;
        }

        public override void CompareType(CompareParms parms)
        {
            // Null against non-null returns early, so that mismatch is not reported by this
            // comparer.
            if (parms.Object1 == null || parms.Object2 == null)
            {
                return;
            }
            
            T typedValue1;
            if (parms.Object1 is T value1)
            {
                typedValue1 = value1;
            } 
            else
            {
                return;
            }
            
            T typedValue2;
            if (parms.Object2 is T value2)
            {
                typedValue2 = value2;
            } 
            else
            {
                return;
            }

            if (TComparer.Equals(typedValue1, typedValue2))
            {
                return;
            }

            AddDifference(parms);
        }
    }
}
