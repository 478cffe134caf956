/*
 * Plugs into CompareNetObjects as a type comparer for pairs whose runtime types are both exactly
 * TValue. It judges them with EqualityComparer<TValue>.Default and records a difference only when
 * that comparer reports inequality.
 */
using System;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services
{
    internal sealed class TypeSpecificComparer<TValue> : BaseTypeComparer
    {
        private static readonly Type SupportedType = typeof (TValue);
        private static readonly System.Collections.Generic.IEqualityComparer<TValue> Comparer = System.Collections.Generic.EqualityComparer<TValue>.Default;

        public TypeSpecificComparer(RootComparer rootComparer) : base(rootComparer)
        {
        }

        public override bool IsTypeMatch(System.Type type1, System.Type type2)
        {
            // Exact type equality means that subclasses of TValue, or a mix of TValue and another
            // type, are left to other comparers.
            return type1 == SupportedType && type2 == SupportedType;
        }

        /// <summary>
        /// Compare two values of the supported type
        /// </summary>
        public override void CompareType(CompareParms parms)
        {
            // If either side is null, or either side is not a TValue, no difference is recorded
            // here.
            if (parms.Object1 is null || parms.Object2 is null) { return;}
            if (!(parms.Object1 is TValue left)) { return; }

            if (!(parms.Object2 is TValue right)) { return; }
            
            if (Comparer.Equals(left, right)) { return; }
            AddDifference(parms);
        }
    }
}
