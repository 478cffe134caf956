/*
 * Immutable six-member record of changes (total, count, replaced, adds, refreshes, removes) that
 * behaves as a value. Equality, hashing and text all come from the six members in constructor
 * order. Every member is a type parameter, so the default comparers of the chosen types decide
 * what equal means.
 */
using System;
using System.Collections.Generic;

internal sealed class ChangeSummary<TTotalChanges, TCount, TReplaced, TAdds, TRefreshes, TRemoves>
{
    public TTotalChanges TotalChanges { get; }

    public TCount Count { get; }

    public TReplaced Replaced { get; }

    public TAdds Adds { get; }

    public TRefreshes Refreshes { get; }

    public TRemoves Removes { get; }

    public ChangeSummary(TTotalChanges totalChanges, TCount count, TReplaced replaced, TAdds adds, TRefreshes refreshes, TRemoves removes)
    {
        TotalChanges = totalChanges;
        Count = count;
        Replaced = replaced;
        Adds = adds;
        Refreshes = refreshes;
        Removes = removes;
    }

    public override bool Equals(object? obj)
    {
        // The same instance short-circuits before the six comparisons, and the cast to object
        // keeps this a reference test.
        if ((object)this == obj)
        {
            return true;
        }

        // All six members must match, and the && chain stops at the first mismatch, so a differing
        // TotalChanges skips the rest.
        return
            obj is ChangeSummary<TTotalChanges, TCount, TReplaced, TAdds, TRefreshes, TRemoves> other
            && EqualityComparer<TTotalChanges>.Default.Equals(TotalChanges, other.TotalChanges)
            && EqualityComparer<TCount>.Default.Equals(Count, other.Count)
            && EqualityComparer<TReplaced>.Default.Equals(Replaced, other.Replaced)
            && EqualityComparer<TAdds>.Default.Equals(Adds, other.Adds)
            && EqualityComparer<TRefreshes>.Default.Equals(Refreshes, other.Refreshes)
            && EqualityComparer<TRemoves>.Default.Equals(Removes, other.Removes);
    }

    public override int GetHashCode()
    {
        // Folds the members in declaration order: the seed times -1521134295, plus a member hash,
        // times -1521134295, and so on, with the Removes hash added last and no final multiply.
        // Order matters, so two summaries whose Adds and Removes values are swapped normally hash
        // differently. Equal summaries always hash alike because Equals uses the same comparers.
        return
        (
            (
                (
                    (
                        (
                            (
                                (
                                    (
                                        unchecked(
                                            (
                                                (
                                                    1813297496 * -1521134295
                                                ) + EqualityComparer<TTotalChanges>.Default.GetHashCode(TotalChanges)
                                            ) * -1521134295
                                        )
                                    ) + EqualityComparer<TCount>.Default.GetHashCode(Count)
                                ) * -1521134295
                            ) + EqualityComparer<TReplaced>.Default.GetHashCode(Replaced)
                        ) * -1521134295
                    ) + EqualityComparer<TAdds>.Default.GetHashCode(Adds)
                ) * -1521134295
            ) + EqualityComparer<TRefreshes>.Default.GetHashCode(Refreshes)
        ) * -1521134295
            + EqualityComparer<TRemoves>.Default.GetHashCode(Removes);
    }

    public override string ToString()
    {
        // The text from ResourceStrings.GetString(6953) is the format, and a null member is passed
        // as null, which string.Format writes as empty text.
        return string.Format(
            (IFormatProvider)null,
            ResourceStrings.GetString(6953),
            TotalChanges?.ToString(),
            Count?.ToString(),
            Replaced?.ToString(),
            Adds?.ToString(),
            Refreshes?.ToString(),
            Removes?.ToString());
    }
}
