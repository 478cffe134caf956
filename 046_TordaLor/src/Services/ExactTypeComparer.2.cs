/*
 * Plugs into CompareNetObjects as a type comparer that handles a pair only when both runtime types
 * are exactly T, not subclasses of it. It records a difference when EqualityComparer<T>.Default
 * reports the two values unequal, instead of letting the library compare their members.
 */
using KellermanSoftware.CompareNetObjects;

namespace TordaLor.Services
{
    internal sealed class ExactTypeComparer<T> : KellermanSoftware.CompareNetObjects.TypeComparers.BaseTypeComparer
    {
        private static readonly System.Type Type = typeof(T);
        private static readonly System.Collections.Generic.IEqualityComparer<T> Comparer = System.Collections.Generic.EqualityComparer<T>.Default;

        public ExactTypeComparer(RootComparer rootComparer) : base(rootComparer)
        {
        }

        public override bool IsTypeMatch(System.Type type1, System.Type type2)
        {
            return type1 == Type && type2 == Type;
        }

        public override void CompareType(CompareParms parms)
        {
            // A null on either side records nothing here.
            if (parms.Object1 == null || parms.Object2 == null)
            {
                return;
            }

            if (!(parms.Object1 is T left)
                || !(parms.Object2 is T right))
            {
                return;
            }

            if (Comparer.Equals(left, right))
            {
                return;
            }

            base.AddDifference(parms);
        }
    }
}
