/*
 * Holds two values of caller-chosen types, fixed at construction and exposed only through
 * read-only properties. Equals, GetHashCode and ToString are overridden so that two instances act
 * as one value whenever both stored values match under their types' default equality.
 */
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class CommandInvocation<TCmd, TArguments>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TCmd _cmd;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TArguments _arguments;

    public TCmd cmd
    {
        get { return _cmd; }
    }

    public TArguments arguments
    {
        get { return _arguments; }
    }

    [DebuggerHidden]
    public CommandInvocation(TCmd cmd, TArguments arguments)
    {
        _cmd = cmd;
        _arguments = arguments;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        CommandInvocation<TCmd, TArguments> other = obj as CommandInvocation<TCmd, TArguments>;
        // The class defines no != operator, so this is a reference check. The same instance
        // returns true at once. A null obj, or an object of another type, leaves other null and
        // yields false.
        if (this != other)
        {
            if (other != null)
            {
                if (EqualityComparer<TCmd>.Default.Equals(_cmd, other._cmd))
                {
                    return EqualityComparer<TArguments>.Default.Equals(_arguments, other._arguments);
                }
            }
            return false;
        }
        return true;
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        return (unchecked(784308556 * -1521134295) + EqualityComparer<TCmd>.Default.GetHashCode(_cmd)) * -1521134295 + EqualityComparer<TArguments>.Default.GetHashCode(_arguments);
    }

    [DebuggerHidden]
    public override string ToString()
    {
        return string.Format(null, StringTable.GetString(34377), (_cmd == null) ? null : _cmd.ToString(), (_arguments == null) ? null : _arguments.ToString());
    }
}
