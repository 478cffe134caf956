/*
 * Plugs into the CompareNetObjects engine as a type comparer for exactly T, deciding equality with
 * EqualityComparer<T>.Default rather than member by member. IsTypeMatch claims a pair only when
 * both runtime types are exactly T. CompareType records a difference only when both objects are
 * non-null T values that the default comparer reports as unequal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.JetBrains;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class EqualityTypeComparer<T> : BaseTypeComparer
    {
        private static readonly Type ComparedType = typeof(T);
        private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

        public EqualityTypeComparer(RootComparer rootComparer)
            : base(rootComparer)
        {
        }

        public override bool IsTypeMatch(Type type1, Type type2)
        {
            // Exact type equality, so subclasses of T and mixed pairs fall through to other
            // comparers.
            return type1 == ComparedType && type2 == ComparedType;
        }
        
        public override void CompareType(CompareParms parms)
        {
            // A null on either side is skipped silently, and no difference is recorded.
            if (parms.Object1 == null || parms.Object2 == null)
            {
                return;
            }
            
            T obj1;
            if (parms.Object1 is T o)
            {
                obj1 = o;
            }
            else
            {
                return;
            }

            T obj2;
            if (parms.Object2 is T o2)
            {
                obj2 = o2;
            }
            else
            {
                return;
            }
            
            if (Comparer.Equals(obj1, obj2))
            {
                return;
            }

            AddDifference(parms);
        }
    }
}
