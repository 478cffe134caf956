using LorraLia.Shared;
using LorraLia.Shared.Metadata;
using LorraLia.Shared.Model;
using Newtonsoft.Json;
using PropertyChanged;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Macro;

/// <summary>
/// Settings for a macro node that waits for a configured period.
/// </summary>
[AuraPropertyEditor(EditorTemplate = MacroNodeKeys.WaitEditor, TreeViewDescriptionTemplateKey = MacroNodeKeys.WaitDescription)]
public sealed class MacroWaitNodeProperties : BTActionNodePropertiesBase, IEquatable<MacroWaitNodeProperties>
{
    /// <summary>
    /// May be null; hashing and equality both handle a null Timeout.
    /// </summary>
    public TimePeriodProperties Timeout { get; set; }
    
    [JsonIgnore]
    public override int Version { get; set; } = 1;

    public override string ToString()
    {
        return $"{ObjectFormatter.ToStringFormatted(this)}";
    }

    public static bool operator !=(MacroWaitNodeProperties? left, MacroWaitNodeProperties? right)
    {
        return !Equals(left, right);
    }

    public static bool operator ==(MacroWaitNodeProperties? left, MacroWaitNodeProperties? right)
    {
        return Equals(left, right);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = base.GetHashCode();
            // A null Timeout adds 0 to the hash, so two nodes with no timeout hash the same.
            hashCode = (hashCode * 397) ^ (Timeout != null ? Timeout.GetHashCode() : 0);
            return hashCode;
        }
    }

    public override bool Equals(object? obj)
    {
        return ReferenceEquals(this, obj) || obj is MacroWaitNodeProperties other && Equals(other);
    }

    public sealed override bool Equals(BTActionNodePropertiesBase? other)
    {
        return Equals(other as MacroWaitNodeProperties);
    }

    public bool Equals(MacroWaitNodeProperties? other)
    {
        // Static Equals treats two null timeouts as equal and compares non-null ones by their own
        // Equals.
        return base.Equals(other) && Equals(Timeout, other.Timeout);
    }

    [SuppressPropertyChangedWarnings]
    [CopyConstructor]
    public override MacroWaitNodeProperties Clone()
    {
        // Shallow copy: the clone shares the same Timeout instance, so changing it through one
        // node changes both.
        return (MacroWaitNodeProperties)MemberwiseClone();
    }
}
