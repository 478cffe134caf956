/*
 * Holds the settings of a trigger that evaluates a C# script project: the project properties, the
 * script references and how often to evaluate, once per second by default, with Version starting
 * at 4. The record is not sealed, and CsharpScriptTriggerProperties derives from it without adding
 * members. Linked aura and folder ids and id renaming are delegated to ScriptReferences. Equality,
 * hashing and PrintMembers all cover the same three members on top of the base record.
 */
using System.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using System.Text;
using LorraLia.CsScriptAuras.Triggers.ExecuteScript;
using LorraLia.Scripting.Projects;
using LorraLia.Shared;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Triggers;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace LorraLia.CsScriptAuras.Triggers.CsharpScript
{
    public record CsharpScriptTriggerPropertiesV2 : AuraTriggerPropertiesBase, IHasLinkedAuraIds
    {
        public override int Version { get; set; } = 4;
        
        public EyeProjectProperties ProjectProperties { get; set; } = default;
        
        public AuraEvaluatorProperties ScriptReferences { get; set; } = new();

        /// <summary>
        /// Made from the aura ids of the references.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyList<string> LinkedAuraIds => Enumerable.Empty<string>()
            .Concat(ScriptReferences.LinkedAuraIds.EmptyIfNull())
            .ToArray();
        
        /// <summary>
        /// Taken from the folder ids of the references.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyList<string> LinkedFolderIds => ScriptReferences.LinkedFolderIds;

        public TimeSpan EvaluationPeriod { get; set; } = TimeSpan.FromSeconds(1);

        public void ReplaceId(string previousId, string newId)
        {
            ScriptReferences.ReplaceId(previousId, newId); 
        }

        public override string ToString()
        {
            // The label names the derived type, so this record and CsharpScriptTriggerProperties
            // print with the same prefix.
            return $"CsharpScriptTriggerProperties : {new { ScriptReferences, ProjectProperties.ProjectName, }}";
        }

        protected override bool PrintMembers(StringBuilder builder)
        {
            // The base returns true only when it wrote members, and only then is a separator
            // needed before the entries added below.
            if (base.PrintMembers(builder))
            {
                builder.Append(", ");
            }

            builder.Append($"{nameof(ScriptReferences)} = {ScriptReferences}");
            builder.Append(", ");
            builder.Append($"{nameof(ProjectProperties)} = {ProjectProperties}");
            builder.Append(", ");
            builder.Append($"{nameof(EvaluationPeriod)} = {EvaluationPeriod}");
            // Returns true since three entries are always appended.
            return true;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(base.GetHashCode(), ScriptReferences, ProjectProperties, EvaluationPeriod);
        }

        /// <summary>
        /// Virtual so the sealed derived record can chain to it; the static Equals treats two null
        /// references as equal.
        /// </summary>
        public virtual bool Equals(CsharpScriptTriggerPropertiesV2 other)
        {
            return base.Equals(other) &&
                   Equals(ScriptReferences, other.ScriptReferences) &&
                   Equals(ProjectProperties, other.ProjectProperties) &&
                   Equals(EvaluationPeriod, other.EvaluationPeriod);
        }
    }
}
