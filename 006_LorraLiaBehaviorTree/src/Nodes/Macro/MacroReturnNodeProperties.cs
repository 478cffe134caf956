using LorraLia.Shared;
using LorraLia.Shared.Metadata;
using Newtonsoft.Json;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Macro;

/// <summary>
/// Settings for a macro node that ends the run with a chosen status; the editor and tree-view
/// templates are looked up by these keys.
/// </summary>
[AuraPropertyEditor(EditorTemplate = MacroNodeKeys.ReturnEditor, TreeViewDescriptionTemplateKey = MacroNodeKeys.ReturnDescription)]
public sealed record MacroReturnNodeProperties : BTActionNodePropertiesBase, IEquatable<MacroReturnNodeProperties>
{
    /// <summary>
    /// Defaults to Success, so a newly added return node reports success unless changed.
    /// </summary>
    public NodeStatus Status { get; set; } = NodeStatus.Success;
    
    /// <summary>
    /// Not written to JSON, so the value 1 comes from the initializer on every load.
    /// </summary>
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
            // Mixes the base hash with the status, so nodes differing only in Status usually hash
            // apart.
            hashCode = (hashCode * 397) ^ (int)Status;
            return hashCode;
        }
    }

    public bool Equals(MacroReturnNodeProperties? other)
    {
        // A null other (also from the record's Equals(object) for another type) fails base.Equals
        // first, so Status is only read on an instance.
        return base.Equals(other) && Status == other.Status;
    }
}
