using System.Collections.Generic;

namespace TordaLor.Native;

/// <summary>
/// Immutable snapshot of five active-window values; equality and hashing cover all five, so two
/// snapshots that differ only in title or process id are distinct keys.
/// </summary>
internal sealed class ActiveWindowValues<TIsActive, TMatchingWindowHandle, TActiveWindowTitle, TActiveWindowHandle, TActiveProcessId>(TIsActive IsActive, TMatchingWindowHandle MatchingWindowHandle, TActiveWindowTitle ActiveWindowTitle, TActiveWindowHandle ActiveWindowHandle, TActiveProcessId ActiveProcessId)
{
    public TIsActive IsActive { get; } = IsActive;

    public TMatchingWindowHandle MatchingWindowHandle { get; } = MatchingWindowHandle;

    public TActiveWindowTitle ActiveWindowTitle { get; } = ActiveWindowTitle;

    public TActiveWindowHandle ActiveWindowHandle { get; } = ActiveWindowHandle;

    public TActiveProcessId ActiveProcessId { get; } = ActiveProcessId;

    public override bool Equals(object obj)
    {
        if (!ReferenceEquals(this, obj))
        {
            // Exact generic type test: an instance built with different type arguments never
            // equals this one, even if the values look alike.
            if (obj is ActiveWindowValues<TIsActive, TMatchingWindowHandle, TActiveWindowTitle, TActiveWindowHandle, TActiveProcessId>)
            {
                // Comparison stops at the first field that differs; fields are compared through
                // EqualityComparer.Default, so two nulls compare equal.
                if (EqualityComparer<TIsActive>.Default.Equals(IsActive, ((ActiveWindowValues<TIsActive, TMatchingWindowHandle, TActiveWindowTitle, TActiveWindowHandle, TActiveProcessId>)obj).IsActive))
                {
                    if (EqualityComparer<TMatchingWindowHandle>.Default.Equals(MatchingWindowHandle, ((ActiveWindowValues<TIsActive, TMatchingWindowHandle, TActiveWindowTitle, TActiveWindowHandle, TActiveProcessId>)obj).MatchingWindowHandle))
                    {
                        if (EqualityComparer<TActiveWindowTitle>.Default.Equals(ActiveWindowTitle, ((ActiveWindowValues<TIsActive, TMatchingWindowHandle, TActiveWindowTitle, TActiveWindowHandle, TActiveProcessId>)obj).ActiveWindowTitle))
                        {
                            if (EqualityComparer<TActiveWindowHandle>.Default.Equals(ActiveWindowHandle, ((ActiveWindowValues<TIsActive, TMatchingWindowHandle, TActiveWindowTitle, TActiveWindowHandle, TActiveProcessId>)obj).ActiveWindowHandle))
                            {
                                return EqualityComparer<TActiveProcessId>.Default.Equals(ActiveProcessId, ((ActiveWindowValues<TIsActive, TMatchingWindowHandle, TActiveWindowTitle, TActiveWindowHandle, TActiveProcessId>)obj).ActiveProcessId);
                            }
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
        // Fields are hashed in declaration order with a per-type seed, and overflow wraps
        // silently. Reordering the fields changes every hash, so do not persist these values
        // across such a change.
        return ((((unchecked(-508218093 * -1521134295) + EqualityComparer<TIsActive>.Default.GetHashCode(IsActive)) * -1521134295 + EqualityComparer<TMatchingWindowHandle>.Default.GetHashCode(MatchingWindowHandle)) * -1521134295 + EqualityComparer<TActiveWindowTitle>.Default.GetHashCode(ActiveWindowTitle)) * -1521134295 + EqualityComparer<TActiveWindowHandle>.Default.GetHashCode(ActiveWindowHandle)) * -1521134295 + EqualityComparer<TActiveProcessId>.Default.GetHashCode(ActiveProcessId);
    }

    public override string ToString()
    {
        // Each null property becomes a null format argument, which prints as empty text. Non-null
        // values use their own ToString.
        return string.Format(
            null,
            ResourceStrings.GetString(16449),
            (IsActive is null) ? null : IsActive.ToString(),
            (MatchingWindowHandle is null) ? null : MatchingWindowHandle.ToString(),
            (ActiveWindowTitle is null) ? null : ActiveWindowTitle.ToString(),
            (ActiveWindowHandle is null) ? null : ActiveWindowHandle.ToString(),
            (ActiveProcessId is null) ? null : ActiveProcessId.ToString()
        );
    }
}
