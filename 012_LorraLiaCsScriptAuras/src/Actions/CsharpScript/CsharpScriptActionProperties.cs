/*
 * Holds the settings of a C# script aura action: a project and script references that can point at
 * other auras or folders, a flag for ignoring cancellation and a time limit. ReplaceId passes an
 * id rename to both parts, and the linked-id lists merge both parts' lists. Equality compares all
 * four settings, while the hash uses only the project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TordaLor;
using Newtonsoft.Json;
using LorraLia.Scripting.Projects;
using LorraLia.Shared;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.CsScriptAuras.Actions.CsharpScript;

public sealed record CsharpScriptActionProperties : AuraActionPropertiesBase, IHasLinkedAuraIds, IEquatable<CsharpScriptActionProperties>
{
    public EyeProjectProperties ProjectProperties { get; set; } = new();
    public AuraEvaluatorProperties ScriptReferences { get; set; } = new();
    
    public bool IgnoreCancellation { get; set; }

    public TimeSpan MaximumExecutionTime { get; set; }

    public void ReplaceId(string previousId, string newId)
    {
        ProjectProperties.ReplaceId(previousId, newId);
        ScriptReferences.ReplaceId(previousId, newId);
    }
    
    /// <summary>
    /// Computed from both parts on every read, so it is kept out of JSON; script reference ids come
    /// first and duplicates are dropped, so ["a","b"] and ["b","c"] give ["a","b","c"].
    /// </summary>
    [JsonIgnore]
    public IReadOnlyList<string> LinkedAuraIds => new[] { ScriptReferences.LinkedAuraIds, ProjectProperties.LinkedAuraIds }.SelectMany(x => x).Distinct().ToArray();

    [JsonIgnore]
    public IReadOnlyList<string> LinkedFolderIds => new[] { ScriptReferences.LinkedFolderIds, ProjectProperties.LinkedFolderIds }.SelectMany(x => x).Distinct().ToArray();
    
    public override int Version { get; set; } = 2;
    
    public override string ToString()
    {
        return new
        {
            IgnoreCancellation, MaximumExecutionTime,
            ProjectProperties, ScriptReferences
        }.DumpToString();
    }

    /// <summary>
    /// Records equal under Equals have equal projects, so hashing only the project still gives
    /// equal records equal hashes, at the cost of more collisions.
    /// </summary>
    public override int GetHashCode()
    {
        return ProjectProperties?.GetHashCode() ?? 0;
    }

    public bool Equals(CsharpScriptActionProperties other)
    {
        // A null argument is never equal, and the same instance always is, which skips the field
        // checks.
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return IgnoreCancellation == other.IgnoreCancellation && 
               MaximumExecutionTime.Equals(other.MaximumExecutionTime) && 
               Equals(ProjectProperties, other.ProjectProperties) && 
               Equals(ScriptReferences, other.ScriptReferences);
    }
}
