namespace LorraLia.BehaviorTree.Nodes;

/// <summary>
/// The half of the id that the StronglyTypedId attribute stands for: a string value compared
/// ordinally.
/// </summary>
public readonly partial struct BTNodeId : IEquatable<BTNodeId>
{
    public BTNodeId(string value)
    {
        Value = value;
    }

    public string Value { get; }

    public bool Equals(BTNodeId other) => string.Equals(Value, other.Value, StringComparison.Ordinal);

    public override bool Equals(object obj) => obj is BTNodeId other && Equals(other);

    public override int GetHashCode() => Value == null ? 0 : StringComparer.Ordinal.GetHashCode(Value);

    public override string ToString() => Value ?? string.Empty;

    public static bool operator ==(BTNodeId a, BTNodeId b) => a.Equals(b);

    public static bool operator !=(BTNodeId a, BTNodeId b) => !a.Equals(b);
}
