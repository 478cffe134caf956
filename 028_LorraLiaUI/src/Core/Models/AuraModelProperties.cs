/*
 * Aura item properties: a trigger condition type plus separate config lists for triggers, enter,
 * while-active and exit actions, and cores. ToString gives a one-line summary with the runtime
 * type name. PrintMembers shapes the record's generated text form.
 */
using System.Text;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using TordaLor.Modularity;

namespace LorraLia.UI.Core.Models;

public record AuraModelProperties : EyeItemProperties
{
    public AuraEvaluatorConditionType TriggersConditionType { get; set; }

    public PoeConfigMetadata<IAuraProperties>[] TriggerProperties { get; set; }

    public PoeConfigMetadata<IAuraProperties>[] OnEnterActionProperties { get; set; }

    public PoeConfigMetadata<IAuraProperties>[] WhileActiveActionProperties { get; set; }

    public PoeConfigMetadata<IAuraProperties>[] OnExitActionProperties { get; set; }

    public PoeConfigMetadata<IAuraProperties>[] CoresProperties { get; set; }

    public override int Version { get; set; }

    public override string ToString()
    {
        return $"{GetType().Name} {Id}: {Name} ({Path}), created {CreatedAt}, version {Version}";
    }

    /// <summary>
    /// Writes name, id and path, then only the sizes of the three action lists, before handing over
    /// to the base record's members.
    /// </summary>
    protected override bool PrintMembers(StringBuilder builder)
    {
        builder.Append("Name = ").Append(Name).Append(", ");
        builder.Append("Id = ").Append(Id).Append(", ");
        builder.Append("Path = ").Append(Path).Append(", ");
        // A null array yields a null int?, which StringBuilder appends as nothing, so the output
        // reads "OnEnterActionProperties = , " rather than throwing.
        builder.Append("OnEnterActionProperties = ").Append(OnEnterActionProperties?.Length).Append(", ");
        builder.Append("WhileActiveActionProperties = ").Append(WhileActiveActionProperties?.Length).Append(", ");
        builder.Append("OnExitActionProperties = ").Append(OnExitActionProperties?.Length).Append(", ");
        return base.PrintMembers(builder);
    }
}
