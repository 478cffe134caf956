/*
 * Bundles three generic values into an immutable object that compares, hashes and prints by
 * content. All three fields take part in each of Equals, GetHashCode and ToString. Two instances
 * that differ in any one of the three values are therefore unequal.
 */
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class TimedCommand<TCmd, TArguments, TTimeout>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TCmd _cmd;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TArguments _arguments;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TTimeout _timeout;

    public TCmd cmd
    {
        get { return _cmd; }
    }

    public TArguments arguments
    {
        get { return _arguments; }
    }

    public TTimeout timeout
    {
        get { return _timeout; }
    }

    [DebuggerHidden]
    public TimedCommand(TCmd cmd, TArguments arguments, TTimeout timeout)
    {
        _cmd = cmd;
        _arguments = arguments;
        _timeout = timeout;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        TimedCommand<TCmd, TArguments, TTimeout> other = obj as TimedCommand<TCmd, TArguments, TTimeout>;
        if (this != other)
        {
            if (other != null)
            {
                // Fields are compared in declaration order, and the first mismatch ends the check,
                // so later comparers are not called. Each check uses EqualityComparer<T>.Default,
                // which accepts null values and uses IEquatable<T> where a type implements it.
                if (EqualityComparer<TCmd>.Default.Equals(_cmd, other._cmd))
                {
                    if (EqualityComparer<TArguments>.Default.Equals(_arguments, other._arguments))
                    {
                        return EqualityComparer<TTimeout>.Default.Equals(_timeout, other._timeout);
                    }
                }
            }
            return false;
        }
        return true;
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // This is a three-stage fold: each stage multiplies the running value by -1521134295 and
        // then adds one field's hash. A value moved to a different field therefore generally
        // changes the hash, matching the position-sensitive Equals.
        return ((unchecked(-1160992489 * -1521134295) + EqualityComparer<TCmd>.Default.GetHashCode(_cmd)) * -1521134295 + EqualityComparer<TArguments>.Default.GetHashCode(_arguments)) * -1521134295 + EqualityComparer<TTimeout>.Default.GetHashCode(_timeout);
    }

    [DebuggerHidden]
    public override string ToString()
    {
        return string.Format(null, StringTable.GetString(34408), (_cmd == null) ? null : _cmd.ToString(), (_arguments == null) ? null : _arguments.ToString(), (_timeout == null) ? null : _timeout.ToString());
    }
}
