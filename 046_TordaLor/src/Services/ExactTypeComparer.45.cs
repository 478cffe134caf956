/*
 * Plugs into CompareNetObjects as a type comparer that only handles pairs whose runtime types are
 * both exactly T, not subclasses or interfaces. It judges equality with
 * EqualityComparer<T>.Default and records a difference on mismatch.
 */
using System;
using System.Collections.Generic;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;

namespace TordaLor.Services;

internal sealed class ExactTypeComparer<T> : BaseTypeComparer
{
  private static readonly Type ComparedType = typeof (T);
  private static readonly IEqualityComparer<T> ValueComparer = EqualityComparer<T>.Default;

  public ExactTypeComparer(RootComparer rootComparer)
    : base(rootComparer)
  {
  }

  public override bool IsTypeMatch(Type type1, Type type2)
  {
    // Both sides must match exactly, so a subclass of T on either side falls through to other
    // comparers.
    return type1 == ExactTypeComparer<T>.ComparedType && type2 == ExactTypeComparer<T>.ComparedType;
  }

  public override void CompareType(CompareParms parms)
  {
    // A null on either side returns without recording a difference.
    if (parms.Object1 == null || parms.Object2 == null)
      return;
    if (!(parms.Object1 is T first))
      return;
    if (!(parms.Object2 is T second))
      return;
    if (ExactTypeComparer<T>.ValueComparer.Equals(first, second))
      return;
    this.AddDifference(parms);
  }
}
