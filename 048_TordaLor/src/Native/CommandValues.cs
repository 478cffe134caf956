using System.Collections.Generic;

namespace TordaLor.Native;

/// <summary>
/// Immutable command and argument pair; equal only when both parts are equal under their default
/// comparers.
/// </summary>
internal sealed class CommandValues<TCmd, TArguments>(TCmd cmd, TArguments arguments)
{
    public TCmd cmd { get; } = cmd;

    public TArguments arguments { get; } = arguments;

    public override bool Equals(object obj)
    {
        if (!ReferenceEquals(this, obj))
        {
            if (obj is CommandValues<TCmd, TArguments>)
            {
                if (EqualityComparer<TCmd>.Default.Equals(cmd, ((CommandValues<TCmd, TArguments>)obj).cmd))
                {
                    // Arguments are compared whole through their default comparer, so for a
                    // reference type with no value equality, only the same instance matches.
                    return EqualityComparer<TArguments>.Default.Equals(arguments, ((CommandValues<TCmd, TArguments>)obj).arguments);
                }
            }

            return false;
        }

        return true;
    }

    public override int GetHashCode()
    {
        // The seed differs per holder type; the fold multiplies, then adds, in declaration order,
        // and wraps on overflow.
        return (unchecked(784308556 * -1521134295) + EqualityComparer<TCmd>.Default.GetHashCode(cmd)) * -1521134295 + EqualityComparer<TArguments>.Default.GetHashCode(arguments);
    }

    public override string ToString()
    {
        return string.Format(
            null,
            ResourceStrings.GetString(17156),
            (cmd is null) ? null : cmd.ToString(),
            (arguments is null) ? null : arguments.ToString()
        );
    }
}
