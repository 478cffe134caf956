/*
 * An immutable name and value with an optional last-update time. A null name marks the empty
 * value, and equality compares all four fields.
 */
using System;
using LorraLia.Shared.Services;
using TordaLor;

namespace LorraLia.Shared.Model;

public readonly struct AuraVariable
{
    public static readonly AuraVariable Empty = new AuraVariable(null, null, null);

    public const string DefaultVariablePrefix = "default.";
    
    private readonly bool isEmpty;
    private readonly string name;
    private readonly object val;
    private readonly DateTimeOffset? timestamp;

    public AuraVariable(string name, object value, DateTimeOffset? lastUpdateTimestamp = default)
    {
        // Only the name decides emptiness, so a null name with a non-null value still counts as
        // empty.
        this.isEmpty = name == null;
        this.name = name;
        this.val = value;
        this.timestamp = lastUpdateTimestamp;
    }

    public bool IsEmpty => isEmpty;
    
    /// <summary>
    /// Reads Name, so it throws on an empty variable; the prefix test ignores case, so "DEFAULT.x"
    /// also counts.
    /// </summary>
    public bool IsDefault => Name.StartsWith(DefaultVariablePrefix, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Check IsEmpty first, because an empty variable has no name to return.
    /// </summary>
    public string Name => !isEmpty ? name : throw new InvalidOperationException("Value is empty");
    
    public object Value => val;
    
    public DateTimeOffset? LastUpdateTimestamp => timestamp;
    
    public override string ToString() => isEmpty ? "Empty" : $"[AuraVariable {name}: {Value}]";

    public bool Equals(AuraVariable other)
    {
        // object.Equals compares boxed values by value, so two variables holding 5 as object are
        // equal.
        return isEmpty == other.isEmpty && name == other.name && Equals(val, other.val) && Nullable.Equals(timestamp, other.timestamp);
    }

    public override bool Equals(object obj)
    {
        return obj is AuraVariable other && Equals(other);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(isEmpty, name, val, timestamp);
    }
}
