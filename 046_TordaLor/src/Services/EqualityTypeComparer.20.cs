/*
 * Plugs into CompareNetObjects as a type comparer for pairs whose runtime types are both exactly
 * TName, and records a difference only when EqualityComparer<TName>.Default reports the two values
 * unequal, so the type's own equality decides instead of a member-by-member walk.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;

namespace TordaLor.Services
{
    internal sealed class EqualityTypeComparer<TName> : BaseTypeComparer
    {
        private static readonly Type TargetType = typeof(TName);
        private static readonly IEqualityComparer<TName> ValueComparer = EqualityComparer<TName>.Default;

        public EqualityTypeComparer(RootComparer rootComparer) : base(rootComparer)
        {
        }

        /// <summary>
        /// Exact type equality is required, so subclasses of TName and pairs of differing types are
        /// not matched here.
        /// </summary>
        public override bool IsTypeMatch(Type type1, Type type2) => type1 == TargetType && type2 == TargetType;

        public override void CompareType(CompareParms cfg)
        {
            // A null on either side returns without this comparer recording a difference.
            if (cfg.Object1 == null || cfg.Object2 == null)
            {
                return;
            }

            if (!(cfg.Object1 is TName value1) || !(cfg.Object2 is TName value2))
            {
                return;
            }

            if (ValueComparer.Equals(value1, value2))
            {
                return;
            }

            AddDifference(cfg);
        }
    }
}
