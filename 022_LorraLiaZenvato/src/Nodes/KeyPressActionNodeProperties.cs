/*
 * Holds the settings of a key-press input node as a sealed record: its text form lists eleven
 * settings, while equality and hashing use only six. Equals and GetHashCode read the same six
 * properties, so equal instances always hash alike.
 */
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.Zenvato.Nodes;

public sealed record KeyPressActionNodeProperties : SendInputNodeProperties
{
    /// <summary>
    /// Overrides the inherited version so new instances start at 3.
    /// </summary>
    public override int Version { get; set; } = 3;

    public override string ToString()
    {
        var properties = this.Zip(sep: " ").WithProperty(x => Key).WithProperty(x => ButtonStateDown).WithProperty(x => ButtonStateUp).WithProperty(x => PressDuration).WithProperty(x => EmulateHumanInput).WithProperty(x => EventPublishDelay).WithProperty(x => UseBackgroundInput).WithProperty(x => CounterSuccessOnSuccess).WithProperty(x => CounterSuccessOnFailure).WithProperty(x => CounterFailureOnSuccess).WithProperty(x => CounterFailureOnFailure);
        // The runtime type name wraps the joined list, giving a result like
        // KeyPressActionNodeProperties(...).
        return $"{GetType().Name}({properties})";
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(ButtonStateDown, ButtonStateUp, PressDuration, Key, EmulateHumanInput, NoInputWhenGameIsInBackground);
    }

    /// <summary>
    /// Replaces the record's generated member-wise equality, so instances that differ only in
    /// counters, publish delay or other unlisted properties compare equal.
    /// </summary>
    public bool Equals(KeyPressActionNodeProperties? other)
    {
        if (other is null)
        {
            return false;
        }

        // A shortcut that skips the field comparison when both references point to one instance.
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return ButtonStateDown == other.ButtonStateDown && ButtonStateUp == other.ButtonStateUp && PressDuration == other.PressDuration && Key == other.Key && EmulateHumanInput == other.EmulateHumanInput && NoInputWhenGameIsInBackground == other.NoInputWhenGameIsInBackground;
    }
}
