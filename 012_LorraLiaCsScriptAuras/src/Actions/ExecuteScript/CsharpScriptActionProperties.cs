/*
 * Holds a C# script action's settings as two parts: project properties and script references to
 * other auras and folders. Linked aura and folder ids are derived from the references on each read
 * and are left out of JSON. Version, equality and hashing all combine these same two parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorraLia.Scripting.Projects;
using LorraLia.Shared;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Metadata;
using LorraLia.Shared.Modularity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TordaLor;
using TordaLor.Scaffolding;

namespace LorraLia.CsScriptAuras.Actions.ExecuteScript;

public sealed record CsharpScriptActionProperties : AuraActionPropertiesBase, IHasLinkedAuraIds
{
    public EyeProjectProperties ProjectProperties { get; set; } = new();

    public AuraEvaluatorProperties ScriptReferences { get; set; } = AuraEvaluatorProperties.Create();

    /// <summary>
    /// Recomputed on every read, giving one entry per distinct aura id across the reference id
    /// types.
    /// </summary>
    [JsonIgnore]
    public IReadOnlyList<string> LinkedAuraIds => ScriptReferences
        .IdTypes
        .Select(x => x.AuraId)
        .Distinct()
        .ToArray();

    /// <summary>
    /// Null folder ids and the root group id are dropped, so only non-root folders count as links.
    /// </summary>
    [JsonIgnore]
    public IReadOnlyList<string> LinkedFolderIds => ScriptReferences
        .IdTypes
        .Select(x => x.FolderId)
        .WhereNotNull()
        .Where(x => !Equals(EyeMetadataRepositoryFactoryConstants.RootGroupId, x))
        .Distinct()
        .ToArray();

    public void ReplaceId(string previousId, string newId)
    {
        var replaced = ScriptReferences.ReplaceId(previousId, newId);
        // Only the returned Descriptor is kept, and it replaces the whole reference set.
        ScriptReferences = replaced.Descriptor;
    }

    public override int Version
    {
        get
        {
            var result = ScriptReferences.Version;
            // Example: script version 2 and project version 5 give 2*397+5 = 799, and the setter
            // splits 799 back into 2 and 5.
            result = 397*result + ProjectProperties.Version;
            return result;
        }
        set
        {
            // Splits the value as the getter mixes it, so reading it back gives the value set.
            ScriptReferences.Version = value / 397;
            ProjectProperties.Version = value % 397;
        }
    }

    public override string ToString()
    {
        return $"{GetType().GetFriendlyName()}(ProjectProperties={ProjectProperties}, EvaluatorProperties={ScriptReferences})";
    }
        
    public override int GetHashCode()
    {
        unchecked
        {
            var result = ScriptReferences.GetHashCode();
            result = 397*result + ProjectProperties.GetHashCode();
            return result;
        }
    }
        
    public bool Equals(CsharpScriptActionProperties other)
    {
        // Equality depends on these two properties alone, the same parts GetHashCode mixes.
        return other is not null && Equals(ScriptReferences, other.ScriptReferences) && Equals(ProjectProperties, other.ProjectProperties);
    }
}
