using System.Collections.Generic;

namespace TordaLor.Native;

/// <summary>
/// Immutable command, arguments and timeout; the timeout counts toward equality, so the same
/// command with another timeout is a different value.
/// </summary>
internal sealed class CommandWithTimeoutValues<TCmd, TArguments, TTimeout>(TCmd cmd, TArguments arguments, TTimeout timeout)
{
    public TCmd cmd { get; } = cmd;

    public TArguments arguments { get; } = arguments;

    public TTimeout timeout { get; } = timeout;

    public override bool Equals(object obj)
    {
        if (!ReferenceEquals(this, obj))
        {
            if (obj is CommandWithTimeoutValues<TCmd, TArguments, TTimeout>)
            {
                if (EqualityComparer<TCmd>.Default.Equals(cmd, ((CommandWithTimeoutValues<TCmd, TArguments, TTimeout>)obj).cmd))
                {
                    if (EqualityComparer<TArguments>.Default.Equals(arguments, ((CommandWithTimeoutValues<TCmd, TArguments, TTimeout>)obj).arguments))
                    {
                        // Timeout is reached only after cmd and arguments both match.
                        return EqualityComparer<TTimeout>.Default.Equals(timeout, ((CommandWithTimeoutValues<TCmd, TArguments, TTimeout>)obj).timeout);
                    }
                }
            }

            return false;
        }

        return true;
    }

    public override int GetHashCode()
    {
        // Three fields are folded in order cmd, arguments, timeout; overflow wraps. Changing the
        // order or the seed changes every hash produced.
        return ((unchecked(-1160992489 * -1521134295) + EqualityComparer<TCmd>.Default.GetHashCode(cmd)) * -1521134295 + EqualityComparer<TArguments>.Default.GetHashCode(arguments)) * -1521134295 + EqualityComparer<TTimeout>.Default.GetHashCode(timeout);
    }

    public override string ToString()
    {
        // A null field becomes a null argument and prints as empty text; other fields use their
        // own ToString.
        return string.Format(
            null,
            ResourceStrings.GetString(17125),
            (cmd is null) ? null : cmd.ToString(),
            (arguments is null) ? null : arguments.ToString(),
            (timeout is null) ? null : timeout.ToString()
        );
    }
}
