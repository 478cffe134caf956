/*
 * Plugs into CompareNetObjects as a type comparer for exactly T on both sides. It records a
 * difference only when both values are non-null, both are T, and EqualityComparer<T>.Default says
 * they are not equal.
 */
using System;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
namespace TordaLor.Services
{
    internal sealed class EqualityTypeComparer<T> : BaseTypeComparer
    {
        private static readonly Type TargetType = typeof (T);
        private static readonly System.Collections.Generic.IEqualityComparer<T> ValueComparer = System.Collections.Generic.EqualityComparer<T>.Default;

        public EqualityTypeComparer(RootComparer rootComparer) : base(rootComparer)
        {
        }
        
        public override bool IsTypeMatch(Type type1, Type type2)
        {
            // Exact type equality: a subclass of T, or a T paired with another type, is left to
            // other comparers.
            return type1 == TargetType && type2 == TargetType;
        }

        public override void CompareType(CompareParms parms)
        {
            T firstValue = default;

            // A null on either side records no difference here, so null against a value passes
            // this comparer silently.
            if (parms.Object1 == null || parms.Object2 == null)
                return;

            var first = parms.Object1;
            var second = parms.Object2;
            if (!(first is T firstTyped))
                return;
            
            firstValue = firstTyped;
            if (!(second is T secondValue))
                return;

            if (ValueComparer.Equals(firstValue, secondValue))
                return;

            AddDifference(parms);
        }
    }
}
