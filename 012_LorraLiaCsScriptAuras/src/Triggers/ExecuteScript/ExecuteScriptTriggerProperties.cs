/*
 * Holds the settings of a trigger that evaluates inline script source text on a period: the
 * source, a script log flag, the evaluation period (one second by default) and the script
 * references, with Version starting at 2. Unlike CsharpScriptTriggerPropertiesV2, the code lives
 * in SourceCode rather than in a project. Linked aura and folder ids and id renaming are delegated
 * to ScriptReferences. Equality and hashing both cover all four settings on top of the base
 * record.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System;
using LorraLia.Shared;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Triggers;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace LorraLia.CsScriptAuras.Triggers.ExecuteScript
{
    public sealed record ExecuteScriptTriggerProperties :
        AuraTriggerPropertiesBase,
        IAuraProperties,
        IHasLinkedAuraIds,
        IEquatable<ExecuteScriptTriggerProperties>
    {
        public override int Version { get; set; } = 2;

        public string SourceCode { get; set; }

        public bool ShowScriptLog { get; set; }

        public TimeSpan EvaluationPeriod { get; set; } = TimeSpan.FromSeconds(1);

        public AuraEvaluatorProperties ScriptReferences { get; set; } = new();

        /// <summary>
        /// Built from the aura ids of the references.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyList<string> LinkedAuraIds => Enumerable.Empty<string>()
            .Concat(ScriptReferences.LinkedAuraIds.EmptyIfNull())
            .ToArray();
        
        /// <summary>
        /// Returns the folder ids of the references.
        /// </summary>
        [JsonIgnore]
        public IReadOnlyList<string> LinkedFolderIds => ScriptReferences.LinkedFolderIds;

        public void ReplaceId(string previousId, string newId)
        {
            // SourceCode is not scanned, so ids written in the script text keep their previous
            // value.
            ScriptReferences.ReplaceId(previousId, newId); 
        }

        public override string ToString()
        {
            // The printed label differs from the type name, and ShowScriptLog and EvaluationPeriod
            // are left out.
            return $"CsharpTriggerProperties : {new { ScriptReferences, SourceCode, }}";
        }

        public bool Equals(ExecuteScriptTriggerProperties other)
        {
            return base.Equals(other) &&
                   SourceCode == other.SourceCode &&
                   ShowScriptLog == other.ShowScriptLog &&
                   EvaluationPeriod.Equals(other.EvaluationPeriod) &&
                   Equals(ScriptReferences, other.ScriptReferences);
        }

        public override int GetHashCode()
        {
            // Unchecked lets the repeated multiply by 397 wrap on overflow instead of throwing
            // when checked arithmetic is on; a null SourceCode or ScriptReferences adds 0.
            unchecked
            {
                var hashCode = base.GetHashCode();
                hashCode = (hashCode * 397) ^ (SourceCode != null ? SourceCode.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ ShowScriptLog.GetHashCode();
                hashCode = (hashCode * 397) ^ EvaluationPeriod.GetHashCode();
                hashCode = (hashCode * 397) ^ (ScriptReferences != null ? ScriptReferences.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
