using System.Collections.Generic;

namespace TordaLor.Native;

/// <summary>
/// Immutable holder for four placement values; two instances are equal only when every property
/// matches, and the type arguments must match exactly, since the check is an exact generic type
/// test.
/// </summary>
internal sealed class WindowPlacementValues<TFlags, TShowCmd, TPtMaxPosition, TPtMinPosition>(TFlags flags, TShowCmd showCmd, TPtMaxPosition ptMaxPosition, TPtMinPosition ptMinPosition)
{
    public TFlags flags { get; } = flags;

    public TShowCmd showCmd { get; } = showCmd;

    public TPtMaxPosition ptMaxPosition { get; } = ptMaxPosition;

    public TPtMinPosition ptMinPosition { get; } = ptMinPosition;

    public override bool Equals(object obj)
    {
        if (!ReferenceEquals(this, obj))
        {
            if (obj is WindowPlacementValues<TFlags, TShowCmd, TPtMaxPosition, TPtMinPosition>)
            {
                // Each field is compared through EqualityComparer.Default, so a null on both sides
                // counts as equal and a null on one side only does not.
                if (EqualityComparer<TFlags>.Default.Equals(flags, ((WindowPlacementValues<TFlags, TShowCmd, TPtMaxPosition, TPtMinPosition>)obj).flags))
                {
                    if (EqualityComparer<TShowCmd>.Default.Equals(showCmd, ((WindowPlacementValues<TFlags, TShowCmd, TPtMaxPosition, TPtMinPosition>)obj).showCmd))
                    {
                        if (EqualityComparer<TPtMaxPosition>.Default.Equals(ptMaxPosition, ((WindowPlacementValues<TFlags, TShowCmd, TPtMaxPosition, TPtMinPosition>)obj).ptMaxPosition))
                        {
                            return EqualityComparer<TPtMinPosition>.Default.Equals(ptMinPosition, ((WindowPlacementValues<TFlags, TShowCmd, TPtMaxPosition, TPtMinPosition>)obj).ptMinPosition);
                        }
                    }
                }
            }

            return false;
        }

        return true;
    }

    public override int GetHashCode()
    {
        // Each field's hash is folded in with a fixed multiplier, so field order matters: swapping
        // flags and showCmd changes the hash even when the values are the same. Overflow wraps
        // rather than throwing.
        return (((unchecked(-1295960166 * -1521134295) + EqualityComparer<TFlags>.Default.GetHashCode(flags)) * -1521134295 + EqualityComparer<TShowCmd>.Default.GetHashCode(showCmd)) * -1521134295 + EqualityComparer<TPtMaxPosition>.Default.GetHashCode(ptMaxPosition)) * -1521134295 + EqualityComparer<TPtMinPosition>.Default.GetHashCode(ptMinPosition);
    }

    public override string ToString()
    {
        // Null properties are passed as null arguments, so they format as empty text instead of
        // throwing.
        return string.Format(
            null,
            ResourceStrings.GetString(16811),
            (flags is null) ? null : flags.ToString(),
            (showCmd is null) ? null : showCmd.ToString(),
            (ptMaxPosition is null) ? null : ptMaxPosition.ToString(),
            (ptMinPosition is null) ? null : ptMinPosition.ToString()
        );
    }
}
