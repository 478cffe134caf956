using LorraLia.Shared;
using LorraLia.Shared.Metadata;
using LorraLia.Shared.Model;
using Newtonsoft.Json;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Macro;

/// <summary>
/// Settings for a macro node that waits for a configured period.
/// </summary>
[AuraPropertyEditor(EditorTemplate = MacroNodeKeys.WaitEditor, TreeViewDescriptionTemplateKey = MacroNodeKeys.WaitDescription)]
public sealed record MacroWaitNodeProperties : BTActionNodePropertiesBase, IEquatable<MacroWaitNodeProperties>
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

    public bool Equals(MacroWaitNodeProperties? other)
    {
        // A null other fails base.Equals first; object.Equals(a, b) then treats two null timeouts as
        // equal and compares non-null ones by their own Equals.
        return base.Equals(other) && Equals(Timeout, other.Timeout);
    }
}
